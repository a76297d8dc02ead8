/*
 * A floating banner for a shot or match result that runs on its own once spawned. Start launches
 * IEInit, which picks localized text and a colour from MyTextType and waits 1 s first for the
 * match-end types. The image fades in over 1 s while the text slides from x -600 to the centre in
 * 0.5 s. After a 0.5 s hold the text slides on to x 600 and the image fades out. The object then
 * destroys itself, a second later for win, lose and draw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class EffectShootResultLoader : MonoBehaviour
    {
        public enum TextType
        {
            IsSaved,
            IsGoal,
            IsMissed,
            IsWon,
            IsLose,
            IsDraw,
            IsQuit
        }

        /// <summary>
        /// Must be set before Start runs; EffectUtils.LoadShootResult sets it right after
        /// instantiating, which is early enough.
        /// </summary>
        public TextType MyTextType { get; set; }

        public Text MyText;
        public Image MyImage;
        public CanvasGroup MyImageCG;

        private RectTransform _myTextRT;

        private Vector2 _default = new Vector2(-600, 0);
        private Vector2 _dest = new Vector2(600, 0);

        private void Awake()
        {
            _myTextRT = MyText.gameObject.GetComponent<RectTransform>();
            // The text starts offscreen to the left and the image fully transparent, so nothing
            // shows before the tweens begin.
            _myTextRT.anchoredPosition = _default;

            MyImageCG.alpha = 0;
        }

        private void Start()
        {
            StartCoroutine(IEInit());
        }

        private IEnumerator IEInit()
        {
            switch (MyTextType)
            {
                case TextType.IsSaved:
                    MyText.text = LanguageManager.Instance.CurModel.EffectText_Saved;
                    MyText.color = ColorPool.Instance.ShotResultPositive;
                    break;

                case TextType.IsGoal:
                    MyText.text = LanguageManager.Instance.CurModel.EffectText_Goal;
                    MyText.color = ColorPool.Instance.ShotResultPositive;
                    break;

                case TextType.IsMissed:
                    MyText.text = LanguageManager.Instance.CurModel.EffectText_Missed;
                    MyText.color = ColorPool.Instance.ShotResultNegative;
                    break;

                case TextType.IsWon:
                    MyText.text = LanguageManager.Instance.CurModel.EffectText_Win;
                    MyText.color = ColorPool.Instance.Green;
                    // Won, Lose, Draw and Quit wait 1 s before animating; the shot results start
                    // at once.
                    yield return new WaitForSeconds(1f);
                    break;

                case TextType.IsLose:
                    MyText.text = LanguageManager.Instance.CurModel.EffectText_Lose;
                    MyText.color = ColorPool.Instance.Red;
                    yield return new WaitForSeconds(1f);
                    break;

                case TextType.IsDraw:
                    MyText.text = LanguageManager.Instance.CurModel.EffectText_Draw;
                    MyText.color = ColorPool.Instance.Orange1;
                    yield return new WaitForSeconds(1f);
                    break;

                case TextType.IsQuit:
                    MyText.text = LanguageManager.Instance.CurModel.EffectText_Quit;
                    MyText.color = ColorPool.Instance.Red;
                    yield return new WaitForSeconds(1f);
                    break;
            }

            bool isImageCompleted = false;
            bool isTextCompleted = false;

            // ValueTo only produces values, so the onupdate callbacks apply them to alpha and
            // position. The oncomplete flags let the coroutine wait for each tween.
            iTween.ValueTo(MyImage.gameObject, iTween.Hash(
                "from", 0,
                "to", 1,
                "time", 1f,
                "onupdate", new System.Action<System.Object>((x) =>
                {
                    MyImageCG.alpha = (float)x;
                }),
                "oncomplete", new System.Action<System.Object>((a) =>
                {
                    isImageCompleted = true;
                }),
                "easetype", iTween.EaseType.linear));

            iTween.ValueTo(MyText.gameObject, iTween.Hash(
                "from", _myTextRT.anchoredPosition,
                "to", Vector2.zero,
                "time", 0.5f,
                "onupdate", new System.Action<System.Object>((x) =>
                {
                    _myTextRT.anchoredPosition = (Vector2)x;
                }),
                "oncomplete", new System.Action<System.Object>((a) =>
                {
                    isTextCompleted = true;
                }),
                "easetype", iTween.EaseType.linear));

            // The loop ends as soon as either flag is set. The 0.5 s text slide finishes first, so
            // the 0.5 s hold starts while the image is halfway through its 1 s fade-in and ends as
            // that fade completes.
            while (isImageCompleted == false && isTextCompleted == false)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

            // Both flags are cleared so the next wait sees only the exit tweens.
            isImageCompleted = false;
            isTextCompleted = false;
            // The text leaves from wherever the entry slide left it, normally the centre, and
            // exits to x 600.
            iTween.ValueTo(MyText.gameObject, iTween.Hash(
                "from", _myTextRT.anchoredPosition,
                "to", _dest,
                "time", 0.5f,
                "onupdate", new System.Action<System.Object>((x) =>
                {
                    _myTextRT.anchoredPosition = (Vector2)x;
                }),
                "oncomplete", new System.Action<System.Object>((a) =>
                {
                    isTextCompleted = true;
                }),
                "easetype", iTween.EaseType.linear));

            iTween.ValueTo(MyImage.gameObject, iTween.Hash(
                "from", 1,
                "to", 0,
                "time", 1f,
                "onupdate", new System.Action<System.Object>((x) =>
                {
                    MyImageCG.alpha = (float)x;
                }),
                "oncomplete", new System.Action<System.Object>((a) =>
                {
                    isImageCompleted = true;
                }),
                "easetype", iTween.EaseType.linear));

            // The 1 s image fade-out outlasts the text, so both are awaited.
            while (isImageCompleted == false || isTextCompleted == false)
            {
                yield return null;
            }

            // Won, Lose and Draw stay an extra second before removal; Quit does not.
            switch (MyTextType)
            {
                case TextType.IsWon:
                case TextType.IsLose:
                case TextType.IsDraw:
                    yield return new WaitForSeconds(1f);
                    break;
            }

            // The banner removes itself, so the GameObject returned by LoadShootResult must not be
            // used after this.
            Destroy(gameObject);
        }
    }
}
