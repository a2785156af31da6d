/*
 * Shows one banner ad fetched from a web service and lets the player tap it. Start sets the
 * platform and calls LoadAd, which runs LoadIconAd as a coroutine. LoadIconAd fetches the ad XML
 * and image once the timeout has passed, and otherwise rebuilds them from the cached image file
 * and the XML saved in PlayerPrefs. OnGUI draws only after adLoaded is set. It scrolls through
 * quarter-height strips of the texture, and a button over the banner logs the click and opens the
 * ad URL.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using System.Collections;

public class AdNetAds : MonoBehaviour
{
	public enum AdPositions
	{
		TOP,
		BOTTOM,
		CENTER
	}

	// public
	public string 			appName;
	public bool 			visible = true;
	public AdPositions 		adPosition;
	public int 				adTimeoutInMinutes = 20;

	// private
	private bool			adLoaded;
	public string 			servicePath = "http://ads.adnetbroker.com/";
	private string 			platform = string.Empty;
	private Texture2D 		adTexture;
	private XmlDocument 	adData;
	private GUIStyle 		cleanStyle = new GUIStyle();
	private float			timer;
	private float 			pos;

	void Start ()
	{
		// The platform must be set before LoadAd, because every request URL includes it.
		platform = "android";
		LoadAd();
	}

	public void LoadAd()
	{
		StartCoroutine(LoadIconAd());
	}

	void OnGUI()
	{
		if (!visible || !adLoaded)
			return;

		if (Event.current.type == EventType.Repaint)
		{
			// Time is added only on Repaint; OnGUI runs for several events per frame, and counting
			// each one would speed up the scrolling.
			timer += Time.deltaTime;
			// The target steps by a quarter every four seconds: at timer 9.5, (int)2.375 = 2 gives
			// 0.5. Repeat wrap keeps values past 0.75 cycling through the strips.
			float targetPos = (int)(timer / 4.00f) / 4.00f;
			// Eases pos toward the current step instead of jumping to it.
			pos = Mathf.Lerp(pos, targetPos, Time.deltaTime * 8);
		}
		
		GUI.depth = 10;

		// The banner is 4:1: a 700-pixel-high screen gives height 200 and width 800.
		int height = (int)(Screen.height / 3.5f);
		int width = height * 4;
		
		int top = 0;
		switch (adPosition)
		{
		case AdPositions.TOP:
			top = height / 8;
			break;
			
		case AdPositions.CENTER:
			top = (Screen.height - height) / 2;
			break;
			
		case AdPositions.BOTTOM:
			top = Screen.height - height - height / 8;
			break;
		}
		
		// The source rect is a quarter-height strip whose bottom edge moves down as pos grows.
		GUI.DrawTextureWithTexCoords(new Rect((Screen.width - width) / 2, top, width, height), adTexture, new Rect(0f, 0.75f - pos, 1f, 0.25f));
		GUI.depth = 9;
		
		// An invisible button with an empty style covers the same rect, so a tap on the banner
		// registers as a click.
		if (GUI.Button(new Rect((Screen.width - width) / 2, top, width, height), string.Empty, cleanStyle))
		{
			// add an event for log the click
			StartCoroutine(LogClick(adData.DocumentElement.SelectSingleNode("adid").InnerText));
			Application.OpenURL(adData.DocumentElement.SelectSingleNode("url").InnerText);
		}
	}

	IEnumerator LogClick(string adid)
	{
		// Sends a log request with the ad id; the response is not read.
		WWW www = new WWW(servicePath + "?app=" + appName + "&platform=" + platform + "&method=log" + "&adid=" + adid);
		yield return www;

		www.Dispose();
		www = null;
	}

	IEnumerator LoadIconAd()
	{
		// The last fetch time is stored as ticks, and the default "0" means year one, so the first
		// run always fetches.
		DateTime lastShown = new DateTime(long.Parse(PlayerPrefs.GetString("AdNetAd_" + appName, "0")));
		DateTime currentTime = DateTime.Now;
		TimeSpan span = currentTime - lastShown;
		string fileName = Application.persistentDataPath + "/" + "adnetad_" + appName + ".dat";

		if (span.TotalMinutes >= adTimeoutInMinutes)
		{
			// The timestamp and the cache are reset before downloading, so a failed fetch shows no
			// ad until the timeout passes again.
			PlayerPrefs.SetString("AdNetAd_" + appName, currentTime.Ticks.ToString());
			PlayerPrefs.DeleteKey("AdNetAdData_" + appName);

			if (File.Exists(fileName))
				File.Delete(fileName);

			WWW www = new WWW(servicePath + "?app=" + appName + "&platform=" + platform + "&method=getad");
			yield return www;
			
			if (www.error == null)
			{
				string data = www.text;
				adData = new XmlDocument();

				bool isOk = false;
				// Malformed XML leaves isOk false and skips the image download.
				try
				{
					adData.LoadXml(data);
					isOk = true;
				}
				catch
				{
				}

				if (isOk)
				{
					www.Dispose();

					string assetUrl = adData.DocumentElement.SelectSingleNode("asset").InnerText;
					www = new WWW(assetUrl);
					yield return www;

					if (www.error == null)
					{
						try
						{
							// LoadImage replaces the 1024 size with the decoded image's size.
							Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
							tex.wrapMode = TextureWrapMode.Repeat;
							byte[] bytes = www.bytes;
							tex.LoadImage(bytes);
							tex.Apply();

							Destroy(adTexture);
							adTexture = tex;
							tex = null;

							// Saves the image bytes and the XML so the cached branch can rebuild
							// the ad without the network.
							File.WriteAllBytes(fileName, bytes);
							bytes = null;

							PlayerPrefs.SetString("AdNetAdData_" + appName, data);
							// adLoaded is set only after both the texture and the XML are ready.
							adLoaded = true;
						}
						catch
						{
						}
					}
				}
			}

			www.Dispose();

			www = null;
		}
		else
		{
			if (File.Exists(fileName))
			{
				try
				{
					byte[] bytes = File.ReadAllBytes(fileName);

					if (bytes != null)
					{
						Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
						tex.wrapMode = TextureWrapMode.Repeat;
						tex.LoadImage(bytes);
						tex.Apply();
						
						Destroy(adTexture);
						adTexture = tex;
						tex = null;
						
						string data = PlayerPrefs.GetString("AdNetAdData_" + appName, string.Empty);
						adData = new XmlDocument();
						// If the stored XML is missing, LoadXml throws and the catch leaves
						// adLoaded false.
						adData.LoadXml(data);

						adLoaded = true;
					}
				}
				catch
				{
				}
			}
		}
	}

	void OnDestroy()
	{
		Destroy(adTexture);
		adTexture = null;
	}
}
