/*
 * Offers two shortcuts that build an AnimAction from the same parameters. One returns the action
 * alone; the other appends it to an existing sequence and returns that sequence, so calls can be
 * chained.
 */
using QFramework;

namespace Visualization
{
	public static class AnimActionExtension
	{
		public static IAction Anim(string gameObjectPath, string animName, float animSpeed = 1f,
		                           float startProgress = 0f, float endProgress = 1f, bool isLoop = false, bool isPlay = true)
		{
			return AnimAction.Allocate(gameObjectPath, animName, animSpeed, startProgress, endProgress, isLoop, isPlay);
		}

		public static ISequence Anim(this ISequence self, string gameObjectPath, string animName, float animSpeed = 1f,
		                             float startProgress = 0f, float endProgress = 1f, bool isLoop = false, bool isPlay = true)
		{
			return self.Append(AnimAction.Allocate(gameObjectPath, animName, animSpeed, startProgress, endProgress, isLoop, isPlay));
		}
	}
}
