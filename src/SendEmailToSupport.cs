using UnityEngine;
 
/// <summary>
/// Opens the user's mail client with a feedback subject naming the app.
/// </summary>
public class SendEmailToSupport : MonoBehaviour 
{
	public string appName = "appName";
	
	public void SendEmail()
	{
		string email = "support@studio.example";
		string subject = MyEscapeURL("Feedback on " + appName);
		string body = MyEscapeURL("");
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	string MyEscapeURL(string url)
	{
		// Escaping turns spaces into '+'; these become %20 so mail clients do not show a literal
		// plus.
		return WWW.EscapeURL(url).Replace("+", "%20");
	}
}
