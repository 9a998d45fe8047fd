using UnityEngine;
using UnityEngine.UI;

namespace QuizMaker
{
	/// <summary>
	/// Makes one list item from the template per loaded topic, each one's click wired to its
	/// OnClick.
	/// </summary>
	public class TopicsListInitializer : MonoBehaviour
	{
		[SerializeField]
		private TopicListItem template;

		public int Count { get; private set; }

		private void Start()
		{
			foreach (Topic topic in DataManager.Data.topics)
			{
				TopicListItem item = Instantiate(template, template.transform.parent);
				item.Initialize(topic);
				item.GetComponent<Button>().onClick.AddListener(item.OnClick);
				item.gameObject.SetActive(true);
				Count++;
			}
		}
	}
}
