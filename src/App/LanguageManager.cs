/*
 * Loads the game's texts from the Data/language resource into a LanguageModel that other code
 * reads through the scene's LanguageManager, found by type on first access.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace App
{
    public class LanguageManager : MonoBehaviour
    {
        public LanguageModel CurModel { get; private set; }

        private static LanguageManager _myInstance;

        public static LanguageManager Instance
        {
            get
            {
                if (_myInstance == null)
                {
                    _myInstance = FindObjectOfType(typeof(LanguageManager)) as LanguageManager;
                }
                return _myInstance;
            }
        }

        /// <summary>
        /// CurModel stays null until this coroutine runs, and it finishes in its first step. A
        /// missing resource leaves data null and the next line throws.
        /// </summary>
        public IEnumerator IEInit()
        {
            TextAsset data = Resources.Load<TextAsset>("Data/language");
            CurModel = JsonConvert.DeserializeObject<LanguageModel>(data.text);
            yield break;
        }
    }
}
