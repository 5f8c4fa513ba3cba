// Stands in for the Google Play Games plugin: src only imports its namespace, so it is empty.
namespace GooglePlayGames
{
}
