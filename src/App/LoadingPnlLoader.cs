/*
 * Runs the startup loading screen. IEInit starts a 3-second progress bar, saves the bundled
 * default settings, starts the services, waits for language, profile and weather setup, sets the
 * default game mode to Undecided, and then waits for the bar to finish, so loading lasts at least
 * as long as the bar.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace App
{
  public class LoadingPnlLoader : MonoBehaviour
  {
    private ControlCenter.GameMode _defaultPlayMode;

    public Slider MySlider;
    private bool _canRunSlider = true;
    private bool _isSliderRunning;
    private float _elapsedTime;
    private float _endTime = 3f;

    private void Awake()
    {
      _canRunSlider = true;

      MySlider.value = 0f;
    }

    private IEnumerator IERunSlider()
    {
      _isSliderRunning = true;

      // _elapsedTime adds up seconds, so at 1.5 s the bar shows 0.5. The last frame can
      // overshoot past 1, and the slider clamps that.
      while (_elapsedTime < _endTime)
      {
        _elapsedTime += Time.deltaTime;
        MySlider.value = _elapsedTime / _endTime;
        yield return null;
      }

      _isSliderRunning = false;
    }

    public IEnumerator IEInit()
    {
      // Awake sets _canRunSlider to true, so the bar runs; if it were false, the slider would be
      // destroyed and IEInit would not wait for it.
      if (_canRunSlider == false)
      {
        Destroy(MySlider.gameObject);
      }
      else
      {
        StartCoroutine(IERunSlider());
      }

      LoadDefaultSettings();
      LoadOtherServices();

      // Loading order is important
      Singleton<SettingsFetcher>.Instance.Init();
      Singleton<UserDataSynchronizer>.Instance.Init();
      Singleton<TrackingController>.Instance.Init();
      FacebookWrapper.Instance.Init();

      yield return StartCoroutine(LanguageManager.Instance.IEInit());
      yield return StartCoroutine(ProfileManager.Instance.IEInit());
      yield return StartCoroutine(WeatherManager.Instance.IEInit());

      _defaultPlayMode = ControlCenter.GameMode.Undecided;
      ControlCenter.Instance.DefaultGameMode = _defaultPlayMode;
      Debug.Log("[IEInit] _defaultPlayMode=" + _defaultPlayMode, this);

      while (_isSliderRunning) yield return null;
    }

    private void LoadDefaultSettings()
    {
      // The bundled settings text is trimmed and saved through DataUtils before any service is
      // started.
      string settings = ResourcePool.Instance.DefaultSettingsAsset.text.Trim();
      DataUtils.SaveSettings(settings);
    }

    private void LoadOtherServices()
    {
    }
  }
}
