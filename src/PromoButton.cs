using UnityEngine;
using System.Collections;

public class PromoButton : MonoBehaviour 
{
	public GameObject objectToTexture;
	public GameObject widgetUI;

	public string textureQueryUrl = "http://www.promo-host.example/crossPromo/icon_GAMENAME.png";
	public string destinationQueryUrl_and = "http://www.promo-host.example/crossPromo/url_GAMENAME_and.txt";
	public string destinationQueryUrl_ios = "http://www.promo-host.example/crossPromo/url_GAMENAME_ios.txt";
	private string destinationUrl = string.Empty;

	void Start()
	{
		if (!PlayerPrefs.HasKey("numSessions"))
		{
			PlayerPrefs.SetInt("numSessions", 1);
		}
		else
		{
			PlayerPrefs.SetInt("numSessions", PlayerPrefs.GetInt("numSessions")+1);
		}

		if (!PlayerPrefs.HasKey("promoLink"))
		{
			PlayerPrefs.SetString("promoLink", string.Empty);
		}

		if (!PlayerPrefs.HasKey("promoPressed"))
		{
			PlayerPrefs.SetInt("promoPressed", 0);
		}

		if (objectToTexture == null || PlayerPrefs.GetInt("numSessions") <= 1)
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);

		Renderer[] rs = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rs)
			r.enabled = false;

		incomplete = true;
		StartCoroutine(FetchInfo());

		StartCoroutine(DestroyIfIncomplete(2f));
	}

	private bool incomplete = false;

	IEnumerator DestroyIfIncomplete(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		if (incomplete)
			Destroy(gameObject);
	}

	IEnumerator FetchInfo()
	{
		string destUrl = destinationQueryUrl_and;
#if UNITY_IOS
		destUrl = destinationQueryUrl_ios;
#endif
		
		WWW wwwTexture = new WWW(textureQueryUrl);
 		yield return wwwTexture;

		if (wwwTexture.error == null || wwwTexture.error == string.Empty)
		{		
			if (wwwTexture.texture != null)
			{
				objectToTexture.GetComponent<Renderer>().material.mainTexture = wwwTexture.texture;
			
				incomplete = false;

				// Now that a texture is found, find the destination URL

				WWW wwwDestination = new WWW(destUrl);
				yield return wwwDestination;

				if (wwwDestination.error == null || wwwDestination.error == string.Empty)
				{
					if (wwwDestination.text != string.Empty)
					{
						// Destination URL found. Ready to appear!

						destinationUrl = wwwDestination.text;

						if (PlayerPrefs.GetString("promoLink") != destinationUrl)
						{
							PlayerPrefs.SetString("promoLink", destinationUrl);
							PlayerPrefs.SetInt("promoPressed", 0);
						}
						else
						{
							// New destination URL equals old one
							if (PlayerPrefs.GetInt("promoPressed") == 1)
							{
								Destroy(gameObject);
								yield break;
							}
						}

						Renderer[] rs = GetComponentsInChildren<Renderer>();
						foreach (Renderer r in rs)
							r.enabled = true;

						widgetUI.SetActive(true);
					}
					else
					{
						// Error: no real destination URL found
							
						Destroy(gameObject);
					}
				}
				else
				{
					// Error: destination URL does not exist
						
					Destroy(gameObject);
				}
			}
			else
			{
				// Error: no real texture found
			
				Destroy(gameObject);
			}
		}
		else
		{
			// Error: texture does not exist
		
			Destroy(gameObject);
		}
	}
	
	public void OnClick()
	{
		if (destinationUrl == string.Empty)
			return;

		Application.OpenURL(destinationUrl);

		PlayerPrefs.SetInt("promoPressed", 1);
		Destroy(gameObject);
	}

	public void OnKill()
	{
		Destroy(gameObject);
	}
}
