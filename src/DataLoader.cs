/*
 * Base for data loaders: subclasses fetch general data and report through three callback fields,
 * while loadData here only announces the start.
 */
using UnityEngine;

namespace QuizMaker
{
	public class DataLoader : MonoBehaviour
	{
		public delegate void OnGeneralDataLoaded(GeneralData data);
		public OnGeneralDataLoaded onGeneralDataLoaded;
		public delegate void OnStartLoading();
		public OnStartLoading onStartLoading;
		public delegate void OnFailed();
		public OnFailed onFailed;
		
		public virtual void loadData()
		{
			if(onStartLoading != null)
				onStartLoading();
		}
	}
}
