/*
 * Fetches general data from the server, downloads each topic image and builds sprites before
 * raising onGeneralDataLoaded. A failed request raises onFailed instead.
 */
using System.Collections;
using System.Collections.Generic;
using QuizMaker.Server;
using UnityEngine;

namespace QuizMaker
{
	public class RemoteDataLoader : DataLoader
	{
		public override void loadData ()
		{
			base.loadData();
			ServerAPI.getGeneralData(onLoadData);
		}
	
		private void onLoadData(bool success, GeneralDataResponse res)
		{
			if(success)
			{
				StartCoroutine(loadTopicsImages(res.data));
			}
			else if(onFailed != null)
				onFailed();
		}
		
		private IEnumerator loadTopicsImages(GeneralData data)
		{
			foreach(Topic t in data.topics)
			{
				WWW w = new WWW(t.imageUrl);
				yield return w;
				// A download error leaves that topic without a sprite but does not stop the loop.
				Texture2D tex = string.IsNullOrEmpty(w.error) ? w.texture : null;
				if(tex != null)
				{
					t.Sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				}
			}
			
			generalDataIsReady(data);
		}
		
		private void generalDataIsReady(GeneralData data)
		{
			if(onGeneralDataLoaded != null)
				onGeneralDataLoaded(data);
		}
	}
}
