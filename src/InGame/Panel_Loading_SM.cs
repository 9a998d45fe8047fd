/*
 * Loading panel whose throbber is switched on when the object wakes; this class never turns it
 * off.
 */
namespace QuizMaker.InGame
{
	public class Panel_Loading_SM : Panel
	{
		[UnityEngine.SerializeField]
		private Trobber trobber;

		protected override void Awake()
		{
			base.Awake();
			trobber.TurnOn();
		}
	}
}
