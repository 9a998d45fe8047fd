using UnityEngine;

public class ShareAndRate : MonoBehaviour {

	private string subject = "Quiz Winner : Game for Intellectuals people ";
	private string body = "https://play.google.com/store/apps/details?id=com.brividex.quizwinner";

	public void OnAndroidTextSharingClick( )
	{
		StartCoroutine( ShareAndroidText( ) );
	}
	 
	/// <summary>
	/// Builds an Android ACTION_SEND intent and shows the system chooser; this works only on an
	/// Android device.
	/// </summary>
	private System.Collections.IEnumerator ShareAndroidText( )
	{
		//To use the wait until function
		yield return new WaitForEndOfFrame( );
	
		//Creating the intent class
		AndroidJavaClass intentClass = new AndroidJavaClass( "android.content.Intent" );
	
		//Creating the intent object
		AndroidJavaObject intentObject = new AndroidJavaObject( "android.content.Intent" );
	
		//Set the action of the intent to send action
		intentObject.Call<AndroidJavaObject>( "setAction", intentClass.GetStatic<string>( "ACTION_SEND" ) );
	
		//Set the type of shared content
		intentObject.Call<AndroidJavaObject>( "setType", "text/plain" );
	
		//Adding the subject to the intent
		intentObject.Call<AndroidJavaObject>( "putExtra", intentClass.GetStatic<string>( "EXTRA_SUBJECT" ), subject );
	
		//Adding the body to the intent
		intentObject.Call<AndroidJavaObject>( "putExtra", intentClass.GetStatic<string>( "EXTRA_TEXT" ), body );
	
		//Getting the unity player
		AndroidJavaClass unity = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
	
		//Getting current activity from the unity player
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>( "currentActivity" );
	
		//Showing the share intent
		AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>( "createChooser", intentObject, "Share Via" );
		// The chooser is started from Unity's current activity, which is needed because the intent
		// has to come from a running activity.
		currentActivity.Call( "startActivity", jChooser );
	}

	public void OniOSTextSharingClick( )
	{
	}

	public void RateUs()
	{
		// The market scheme opens the Play Store app directly; devices without a store handler
		// cannot open it.
		Application.OpenURL("market://details?id=com.brividex.quizwinner");
	}

}
