/*
 * Base behaviour shared by popups. Awake colours the background images, adds a CanvasGroup and
 * renames the object. While enabled, the popup listens to EventManager.UnloadPopup. SetMode must
 * be called before Init, because Init reads the mode once to add a Bubble animator or start the
 * Fade sequence. Unload works only once per popup: it plays the popup sound and destroys the
 * object, at once when time is scaled down, otherwise after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class PopupLoader : MonoBehaviour
	{
		public enum Mode
		{
			Default,	//For info panel like "popupSettings", etc
			Bubble,		//Performance: Let the animator play
			Fade		//Temporary. Black background transparent in/out
		}

		[Header("PopupLoader Properties")]
		[SerializeField] public Image BgImg;
		[SerializeField] public Image BotBgImg;
		[SerializeField] public Button CloseButton;

		private Mode _curMode;
		private bool _isUnloaded;

		//Components
		private Animator _animator;
		private CanvasGroup _canvasGroup;

		//for FadeBlackMask Transition
		private float _alpha;

		public bool IsUnloaded
		{
			get { return _isUnloaded; }
		}

		public virtual void Awake()
		{
			if (BgImg != null)
			{
				BgImg.color = ColorPool.Instance.Blue2;
			}

			if (BotBgImg != null)
			{
				BotBgImg.color = ColorPool.Instance.Red;
			}

			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			name = "Popup";
		}

		private void OnEnable()
		{
			EventManager.UnloadPopup += OnUnload;
		}

		protected virtual void OnDisable()
		{
			EventManager.UnloadPopup -= OnUnload;
		}

		/// <summary>
		/// One UnloadPopup broadcast resumes through EventManager and unloads every enabled popup
		/// that is listening.
		/// </summary>
		private void OnUnload()
		{
			EventManager.Resume();
			Unload();
		}

		public virtual void Init()
		{
			switch (_curMode)
			{
				case Mode.Default:
					break;
				// The animator is added at runtime, so only Bubble popups have one, and only they
				// play the hide animation in IEUnload.
				case Mode.Bubble:
					_animator = gameObject.AddComponent<Animator>();
					_animator.runtimeAnimatorController = CanvasManager.Instance.PopupAnimatorController;
					_animator.updateMode = AnimatorUpdateMode.UnscaledTime;
					break;
				case Mode.Fade:
					StartCoroutine(IEFade());
					break;
				default:
					break;
			}

			if (CloseButton != null)
			{
				CloseButton.onClick.AddListener(() =>
				{
					Unload();
				});
			}
			
			AudioManager.Instance.Popup.Play();
		}
		
		public void SetMode(Mode mode)
		{
			_curMode = mode;
		}
		
		/// <summary>
		/// Takes about four seconds: a 1 s fade to alpha 1, a 2 s hold, then a 1 s fade to 0. The
		/// object is then destroyed directly, without going through Unload.
		/// </summary>
		private IEnumerator IEFade()
		{
			yield return StartCoroutine(IEFadeBlackMask(1f, 1f));
			yield return new WaitForSeconds(2f); 
			yield return StartCoroutine(IEFadeBlackMask(0f, 1f));

			Destroy(gameObject);
		}
		
		private IEnumerator IEFadeBlackMask(float value, float time)
		{
			_alpha = _canvasGroup.alpha;
			// iTween calls UpdateBlackMask on this object on each update, which writes _alpha; the
			// loop below polls that field to know when the fade has arrived.
			iTween.ValueTo(gameObject, iTween.Hash("from", _alpha, "to", value, "time", time, "onupdate", "UpdateBlackMask", "onupdatetarget", gameObject));

			// The last tween update may land a hair off the target with the default easing, so the
			// loop ends once the alpha is within 0.01 of it.
			while (Mathf.Abs(_alpha - value) > 0.01f)
			{
				yield return null;
			}
		}

		public void Unload()
		{
			// A second call returns at once, so the sound does not play twice and Destroy is not
			// queued twice.
			if (!_isUnloaded)
			{
				_isUnloaded = true;
			}
			else
			{
				return;
			}

			AudioManager.Instance.Popup.Play();

			// WaitForSeconds counts scaled time and would not finish while the game is paused at
			// timeScale 0, so a slowed or paused game destroys the popup at once.
			if (UnityEngine.Time.timeScale < 1)
			{
				Destroy(gameObject);
			}
			else
			{
				StartCoroutine(IEUnload());
			}
		}

		private IEnumerator IEUnload()
		{
			if (_animator != null)
			{
				_animator.SetBool("isHide", true);
				yield return new WaitForSeconds(0.25f); //length of animation
			}
			else
			{
				yield return new WaitForSeconds(0.05f);
			}

			Destroy(gameObject);
		}
		
		private void UpdateBlackMask(float value)
		{
			_alpha = value;
			_canvasGroup.alpha = _alpha;
		}
	}
}
