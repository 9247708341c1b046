using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class IAS_HandlerCanvas : MonoBehaviour{
	public int bannerID;
	public bool backscreen_ad = false;
	private bool textureSet;
	private float LastUpdated;
	
	private Button SelfButton;
	private Image SelfImage;
	private void Awake()
	{
		SelfImage = GetComponent<Image>();
		if(SelfImage)
		{
			SelfButton = gameObject.AddComponent<Button>();
			#if UNITY_5_3
			SelfButton.onClick.AddListener(OnMouseUp);
			#else
			SelfButton.onClick.AddListener(delegate {OnMouseUp();});
			#endif
		}
		else
		{
			Debug.LogError("You have the Unity Canvas version of IAS_Handler.cs attached to an object which doesn't have an Image component!");
			Destroy(this.gameObject);
		}
	}

	private void OnEnable()
	{
		LoadTexture();
	}
		
	private void Update()
	{
		if(!textureSet){ //Can't load texture on awake, Unity gets mad
			LoadTexture();
		}
		if((LastUpdated <= IAS_Manager.Instance.MainLastUpdated && !backscreen_ad) ||
		   (LastUpdated <= IAS_Manager.Instance.BackscreenLastUpdated && backscreen_ad))
		{//used whenever the master server restarts. Cuase the client to update
			LastUpdated = Time.time;
			textureSet = false;
		}
	}
	private void LoadTexture()
	{
		if((backscreen_ad && !IAS_Manager.Instance.Backscreen_IASReady) || (!backscreen_ad && !IAS_Manager.Instance.Main_IASReady)){
			return;
		}
		Texture2D tex = IAS_Manager.Instance.GetAdTexture(bannerID, backscreen_ad) as Texture2D;
		if(tex != null)
		{
			SelfImage.sprite = Sprite.Create(tex,new Rect(0,0,tex.width, tex.height), new Vector2(0.5f,0.5f));
			textureSet = true;
			LastUpdated = Time.time;
		}
	}
	private void OnMouseUp()
	{
		if((backscreen_ad && !IAS_Manager.Instance.Backscreen_IASReady) || (!backscreen_ad && !IAS_Manager.Instance.Main_IASReady)){
			return;
		}
		string link = IAS_Manager.Instance.GetAdURL(bannerID, backscreen_ad);
		GoogleAnalytics.Instance.IASLogEvent("IAS Clicks", IAS_Manager.Instance.BundleID + " " + ((backscreen_ad)?"(backscreen)":"(main)"), link.Replace("https://play.google.com/store/apps/details?id=", string.Empty),0);
		if(link != string.Empty){
			Application.OpenURL(link);
		}
	}
}
