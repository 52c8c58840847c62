/*
 * Loads and unloads Addressables scenes additively behind a full-screen fade, through one lazily
 * created shared instance. A transition sets isLoading, fades out, raises onSceneUnloaded, unloads
 * the listed scenes, loads the next while Time.timeScale is zero, raises onSceneLoaded and fades
 * in. ChangeScene and DummyLoad refuse to start while isLoading is set; the other entry points do
 * not check it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using UnityEngine;
using Cysharp.Threading.Tasks.Linq;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using System;

public class AddressableSceneManager
{
	private static AddressableSceneManager _instance;
	private List<SceneInstance> scenes;
	private bool isLoading;
	public Action onSceneLoaded;
	public Action onSceneUnloaded;
    private FadeController _fadeController;

    public static AddressableSceneManager instance
    {
        get
        {
            if(_instance == null)
            {
				_instance = new AddressableSceneManager();
				// Init runs only after _instance is assigned because it sets the static fadeTime
				// and waitTime, which read instance; with _instance still null that getter would
				// create and initialise another manager.
				_instance.Init();
			}
            return _instance;
        }
    }

    private void Init()
	{
		onSceneLoaded = onSceneUnloaded = null;
        scenes = new List<SceneInstance>();
		isLoading = false;
		_fadeController = null;
		fadeTime = defaultFadeTime = 0.5f;
		waitTime = defaultWaitTime = 0.3f;
	}

	[SerializeField]
	private float defaultFadeTime;
	private float _fadeTime;
	public static float fadeTime
	{
		get => instance._fadeTime;
		set => instance._fadeTime = value;
	}

	public static void ResetFadeTime()
	{
		fadeTime = instance.defaultFadeTime;
	}

	[SerializeField]
	private float defaultWaitTime;
	private float _waitTime;
	public static float waitTime
	{
		get => instance._waitTime;
		set => instance._waitTime = value;
    }

	public static void ResetWaitTime()
	{
		waitTime = instance.defaultWaitTime;
    }

    /// <summary>
    /// シーンを切り替える関数。
    /// ロード中ならfalseが返って切り替えない。
    /// </summary>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    public bool ChangeScene(string sceneName)
	{
		if (isLoading)
			return false;

		// Change is started without being awaited, so this returns true as soon as the transition
		// begins; Change sets isLoading before its first await.
		Change(sceneName);
		return true;
	}

	/// <summary>
	/// シーンを切り替える関数。
	/// 必要なパラメータを静的変数に格納してから使ってください。
	/// </summary>
	/// <param name="sceneName"></param>
	private async UniTask Change(string sceneName)
	{
		isLoading = true;
		//フェードアウト
		await SimpleFade(FadeMode.FadeOut);
		//ロードしたシーンを破棄
		onSceneUnloaded?.Invoke();
		// Scenes are unloaded from last loaded to first; with two scenes count is 1 and i runs 1
		// then 0, and each awaited unload result is removed, leaving the list empty.
		int count = scenes.Count - 1;
		for (int i = count; i >= 0; --i)
		{
			scenes.Remove(await Addressables.UnloadSceneAsync(scenes[i]));
		}
		//次のシーンのロード
		await LoadSceneTask(sceneName);
        //フェードイン
        await SimpleFade(FadeMode.FadeIn);
        isLoading = false;
	}

    public async void LoadScene(string sceneName)
    {
        isLoading = true;
        // Adds a scene with no fade, no unloading and no time pause, then makes the newest scene
        // active.
        scenes.Add(await Addressables.LoadSceneAsync(sceneName, LoadSceneMode.Additive).Task);
		SceneManager.SetActiveScene(scenes[scenes.Count - 1].Scene);
        isLoading = false;
    }

    private async UniTask LoadSceneTask<T>(T sceneName)
	{
		Time.timeScale = 0.0f;
		float timer = Time.unscaledTime;

		var instance = await Addressables.LoadSceneAsync(sceneName,
			LoadSceneMode.Additive, true, 100).Task;

		//ライティングに必要である
		//Active化は、Addressable化によって呼んだ側がやらないといけない
		SceneManager.SetActiveScene(instance.Scene);

		scenes.Add(instance);

		timer = Time.unscaledTime - timer;
		// Short loads are padded to waitTime: with waitTime 0.3 and a 0.1 second load the delay is
		// 200 ms, counted in unscaled time because timeScale is zero.
		if (timer < waitTime)
			await UniTask.Delay((int)((waitTime - timer) * 1000.0f), true);

		Time.timeScale = 1.0f;
		onSceneLoaded?.Invoke();
	}

	/// <summary>
	/// ゲーム起動時の初期化を行って、所定のシーンをロードする
	/// </summary>
	/// <param name="scenePath"></param>
	public async UniTask LoadFirstScene(AssetReference scenePath)
	{
		isLoading = true;

		//ゲーム起動時にSandboxシーンがロードされている場合はアンロードする
		int count = SceneManager.sceneCount - 1;
		// Stops before index 0, so the first loaded scene stays and every other one is unloaded.
		for(int i=count; i > 0; --i)
		{
			await SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(i));
		}

		//一瞬で終わらせたいのでFadeTimeを一時的に0.0fにする
		fadeTime = 0.0f;

		//フェードアウト
		await SimpleFade(FadeMode.FadeOut);

        //次のシーンをロードする
        await LoadSceneTask(scenePath);
		//FadeTimeをデフォルトに戻す
		ResetFadeTime();
		//フェードイン
		await SimpleFade(FadeMode.FadeIn);
		isLoading = false;
	}

	private async UniTask SimpleFade(FadeMode fadeMode)
	{
		if (_fadeController == null)
		{
			GameObject obj = await Addressables.InstantiateAsync("SimpleFade");
            //エラー避けでルートシーンに配置する
            SceneManager.MoveGameObjectToScene(obj, SceneManager.GetSceneByBuildIndex(0));
            _fadeController = obj.GetComponent<FadeController>();
		}
            
		_fadeController.fadeMode = fadeMode;
		await Fade();
	}

	/// <summary>
	/// ダミーのロードをwaitTime秒間行う。
	/// 動作テスト用
	/// </summary>
	/// <returns></returns>
	public bool DummyLoad()
	{
		if (isLoading)
			return false;

		DummyLoadTask();
		return true;
	}

	private async UniTask DummyLoadTask()
	{
		isLoading = true;
		await SimpleFade(FadeMode.FadeOut);
		onSceneUnloaded?.Invoke();
		Time.timeScale = 0.0f;
		await UniTask.Delay((int)(waitTime * 1000.0f), true);
		Time.timeScale = 1.0f;
		onSceneLoaded?.Invoke();
		await SimpleFade(FadeMode.FadeIn);
		isLoading = false;
	}

    private IEnumerator Fade()
    {
        // The slider rises from 0 over fadeTime seconds of unscaled time and then is set to
        // exactly 1; with fadeTime 0 the loop never runs and the fade completes at once.
        for (float i = 0f; i < fadeTime; i += Time.unscaledDeltaTime)
        {
            _fadeController.slider = i / fadeTime;
            yield return null;
        }
        _fadeController.slider = 1f;
    }
    public async UniTask QuitGame()
    {
        // isLoading is not cleared afterwards, so ChangeScene and DummyLoad refuse to run once
        // quitting begins.
        isLoading = true;
        await SimpleFade(FadeMode.FadeOut);
        Application.Quit();
    }

    public SceneInstance GetCurrentScene()
    {
        // Returns the most recently added scene; on an empty list the index is -1 and List throws
        // ArgumentOutOfRangeException.
        return scenes[scenes.Count - 1];
    }
}
