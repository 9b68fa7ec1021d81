using System;
using VallezaFramework;
using QFramework;
using XNode;

namespace Visualization
{
	[CreateNodeMenu("动作/音频控制/背景音乐")]
	public class BackgroundMusicActionNode : BaseActionNode
	{
		public ControlStatus controlStatus;
		public string        musicName;

		public override string NodeName => "背景音乐";

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			{
				switch (controlStatus)
				{
					case ControlStatus.Play:
						// The second argument asks AudioKit to loop the music.
						AudioKit.PlayMusic("resources://" + musicName,true);
						break;
					case ControlStatus.Pause:
						AudioKit.PauseMusic();
						break;
					case ControlStatus.Stop:
						AudioKit.StopMusic();
						break;
					case ControlStatus.Resume:
						AudioKit.ResumeMusic();
						break;
					default:
						// Raised when the callback runs, not when the node is built, so an
						// unlisted ControlStatus only fails at playback time.
						throw new ArgumentOutOfRangeException();
				}
			});
		}
	}

	[CreateNodeMenu("动作/音频控制/音效")]
	public class SoundActionNode : BaseActionNode
	{
		public string        musicName;

		public override string NodeName => "音效";

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			{
				// Sound has no pause or stop choice; each run issues a new PlaySound call.
				AudioKit.PlaySound("resources://" + musicName);
			});
		}
	}

	[CreateNodeMenu("动作/音频控制/人声")]
	public class VoiceActionNode : BaseActionNode
	{
		public ControlStatus controlStatus;
		public string        musicName;

		public override string NodeName => "人声";

		protected override IAction GetAction()
		{
			return ActionKit.Callback(() =>
			{
				switch (controlStatus)
				{
					case ControlStatus.Play:
						AudioKit.PlayVoice("resources://" + musicName);
						break;
					case ControlStatus.Pause:
						AudioKit.PauseVoice();
						break;
					case ControlStatus.Stop:
						AudioKit.StopVoice();
						break;
					case ControlStatus.Resume:
						AudioKit.ResumeVoice();
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			});
		}
	}
}
