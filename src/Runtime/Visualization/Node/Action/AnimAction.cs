/*
 * Plays a legacy Animation clip on a named entity between two normalized progress points, as a
 * pooled QFramework action. Allocate fills a pooled instance with the clip settings. OnStart finds
 * the entity, shows it and starts the clip at StartProgress. OnExecute then polls each update
 * until the clip passes EndProgress in the direction of AnimSpeed. A missing entity, component or
 * clip finishes the action at once (the last two also log), so the surrounding sequence moves on.
 */
using VallezaFramework;
using QFramework;
using UnityEngine;

namespace Visualization
{
	public class AnimAction : IAction
	{
		static SimpleObjectPool<AnimAction> _simpleObjectPool = new SimpleObjectPool<AnimAction>(() => new AnimAction());

		string EntityName { get; set; }
		string AnimName   { get; set; }

		bool IsPlay { get; set; }

		bool IsLoop { get; set; }

		float AnimSpeed     { get; set; }
		float StartProgress { get; set; }
		float EndProgress   { get; set; }


		Animation      Animation { get; set; }
		AnimationState AnimState { get; set; }

		public static AnimAction Allocate(string entityName, string animName, float animSpeed = 1f,
		                                  float startProgress = 0f, float endProgress = 1f, bool isLoop = false,
		                                  bool isPlay = true)
		{
			var action = _simpleObjectPool.Allocate();
			action.ActionID      = ActionKit.ID_GENERATOR++;
			// Reset clears Paused and sets Status to NotStart, so a reused pooled instance starts
			// fresh before its settings are overwritten below.
			action.Reset();
			action.Deinited      = false;
			action.EntityName    = entityName;
			action.AnimName      = animName;
			action.AnimSpeed     = animSpeed;
			action.StartProgress = startProgress;
			action.EndProgress   = endProgress;
			action.IsLoop        = isLoop;
			action.IsPlay        = isPlay;

			return action;
		}

		public void OnStart()
		{
			var go = EntityFrameComponent.Instance.GetEntity<Transform>(EntityName)?.gameObject;
			if (go == null)
			{
				this.Finish();
				return;
			}

			go.Show();
			Animation = go.GetComponent<Animation>();
			if (Animation != null)
			{
				if (!IsPlay)
				{
					Animation.Stop();
					this.Finish();
					return;
				}

				AnimState = Animation[AnimName];
				if (AnimState != null)
				{
					// Playback starts partway in: StartProgress 0.25 begins a quarter of the way
					// into the clip.
					AnimState.normalizedTime = StartProgress;
					AnimState.speed          = AnimSpeed;
					Animation.wrapMode       = IsLoop ? WrapMode.Loop : WrapMode.Default;
					Animation.Play(AnimName);
				}
				else
				{
					$"找不到动画：{AnimName}，请检查！".LogError();
					this.Finish();
				}
			}
			else
			{
				$"物体：{EntityName}上未找到动画组件！".LogError();
				this.Finish();
			}
		}

		public void OnExecute(float dt)
		{
			if (Animation == null || AnimState == null)
				return;

			if (!IsPlay)
			{
				this.Finish();
				return;
			}

			// A looping clip finishes the action on its first update and keeps looping, since
			// nothing here stops it.
			if (IsLoop)
			{
				this.Finish();
			}
			else
			{
				if (AnimSpeed > 0)
				{
					if (EndProgress <= StartProgress)
					{
						$"播放速度为正时，结束进度必须大于起始进度！起始进度为{StartProgress}，结束进度为{EndProgress}".LogError();
						this.Finish();
						return;
					}

					// With the default wrap mode the clip stops on its own at its end, so when
					// EndProgress is 1 the action ends as soon as playback has stopped.
					if (Mathf.Approximately(EndProgress, 1) && !Animation.IsPlaying(AnimName))
					{
						this.Finish();
						return;
					}

					// Example: StartProgress 0.2, EndProgress 0.6 and speed 1 play from 20% and
					// stop the clip once normalizedTime reaches 0.6.
					if (AnimState.normalizedTime >= EndProgress)
					{
						Animation.Stop();
						this.Finish();
					}
				}
				else if (AnimSpeed < 0)
				{
					if (EndProgress >= StartProgress)
					{
						$"播放速度为负时，结束进度必须小于起始进度！起始进度为{StartProgress}，结束进度为{EndProgress}".LogError();
						this.Finish();
						return;
					}

					// Reverse playback: StartProgress 1, EndProgress 0.3 and speed -1 run
					// backwards and stop once normalizedTime drops to 0.3 or below.
					if (AnimState.normalizedTime <= EndProgress)
					{
						Animation.Stop();
						this.Finish();
					}
				}
				else
				{
					//播放速度为0，直接结束
					this.Finish();
				}
			}
		}

		public void OnFinish()
		{
		}

		public bool Deinited { get; set; }

		public ulong ActionID { get; set; }

		public ActionStatus Status { get; set; }

		public bool Paused { get; set; }

		public void Reset()
		{
			Paused = false;
			Status = ActionStatus.NotStart;
		}

		public void Deinit()
		{
		}
	}
}
