/// <summary>
/// Three share targets, MORE, FACEBOOK and TWITTER, numbered 0 to 2.
/// </summary>
public enum ShareType
{
	MORE,
	FACEBOOK,
	TWITTER
}
