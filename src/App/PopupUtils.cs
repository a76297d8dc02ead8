/*
 * Creates each popup from its PrefabPool prefab, parents it under a CanvasManager holder, calls
 * its Init and returns the new object. Messages go to the separate MessageHolder, where any
 * earlier message is destroyed first, and they run in Fade mode. The confirm popups are refused
 * with null when PopupHolder already has a child. Settings, guide and end popups are always added,
 * so they can stack.
 */
using Gamelogic;
using UnityEngine;

namespace App
{
	public static class PopupUtils
	{
		public static GameObject LoadMessage(string message)
		{
			CanvasManager.Instance.MessageHolder.gameObject.SetActive(true);
			// Keeps a single message on screen; a new message replaces the old one rather than
			// stacking beneath it.
			CanvasManager.Instance.MessageHolder.DestroyChildren();

			GameObject obj = GameObject.Instantiate(PrefabPool.Instance.PopupMessage);
			obj.transform.position = Vector2.zero;
			obj.transform.SetParent(CanvasManager.Instance.MessageHolder, false);
			PopupMessageLoader info = obj.GetComponent<PopupMessageLoader>();
			// The mode must be set before Init, because Init chooses its behaviour from it; the
			// message then fades in, holds and destroys itself.
			info.SetMode(PopupLoader.Mode.Fade);
			
			info.Init(message);

			return obj;
		}

		public static GameObject LoadConfirm(string message)
		{
			// Callers must handle null; for example, a confirm requested while the settings popup
			// is open is dropped.
			if (CanvasManager.Instance.PopupHolder.childCount != 0)
			{
				return null;
			}

			GameObject obj = GameObject.Instantiate(PrefabPool.Instance.PopupConfirm);
			obj.transform.SetParent(CanvasManager.Instance.PopupHolder, false);

			PopupConfirmLoader info = obj.GetComponent<PopupConfirmLoader>();
			info.Init(message);

			return obj;
		}

		public static GameObject LoadConfirmExitLeague(PopupConfirmExitLeague.InitMode mode, string message)
		{
			if (CanvasManager.Instance.PopupHolder.childCount != 0)
			{
				return null;
			}

			GameObject obj = GameObject.Instantiate(PrefabPool.Instance.PopupConfirmExitLeague);
			obj.transform.SetParent(CanvasManager.Instance.PopupHolder, false);

			PopupConfirmExitLeague info = obj.GetComponent<PopupConfirmExitLeague>();
			info.Init(mode, message);

			return obj;
		}

		public static GameObject LoadSettings(bool isInGame)
		{
			// No open-popup check here, so repeated calls create several settings popups in the
			// same holder.
			GameObject obj = GameObject.Instantiate(PrefabPool.Instance.PopupSettings);
			obj.transform.SetParent(CanvasManager.Instance.PopupHolder, false);

			PopupSettingsLoader info = obj.GetComponent<PopupSettingsLoader>();
			info.Init(isInGame);

			return obj;
		}
		
		public static GameObject LoadGuide()
		{
			// The settings guide button also calls this, so the guide is added next to the
			// still-open settings popup.
			GameObject obj = GameObject.Instantiate(PrefabPool.Instance.PopupGuide);
			obj.transform.SetParent(CanvasManager.Instance.PopupHolder, false);

			PopupGuideLoader info = obj.GetComponent<PopupGuideLoader>();
			info.Init();

			return obj;
		}

		public static GameObject LoadEndMatch(string status)
		{
			GameObject obj = GameObject.Instantiate(PrefabPool.Instance.PopupEndMatch);
			obj.transform.SetParent(CanvasManager.Instance.PopupHolder, false);

			PopupEndMatchLoader info = obj.GetComponent<PopupEndMatchLoader>();
			info.Init(status);

			return obj;
		}

		public static GameObject LoadEndLeague(int coin, int pos)
		{
			GameObject obj = GameObject.Instantiate(PrefabPool.Instance.PopupEndLeague);
			obj.transform.SetParent(CanvasManager.Instance.PopupHolder, false);

			PopupEndLeagueLoader info = obj.GetComponent<PopupEndLeagueLoader>();
			info.Init(coin, pos);
			
			return obj;
		}
	}
}
