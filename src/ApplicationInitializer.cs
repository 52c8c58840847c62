/*
 * Handles startup and shutdown: at start it loads the statistics and config saves and picks the
 * first scene, and on quit it holds exit until data is saved. The first quit request is refused
 * and starts OnQuit, which raises the scene manager's onSceneUnloaded, saves config then
 * statistics, and quits again; that second request passes because quitFlag is already set.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class ApplicationInitializer : MonoBehaviour
{
    [SerializeField]
    private AssetReference errorScene;
    [SerializeField]
    private AssetReference firstScene;
    [SerializeField]
    private AssetReference languageScene;

    bool quitFlag = false;

    void Awake()
    {
        //アプリケーションが終了するときに行うメソッドを登録する
        Application.wantsToQuit += WantsToQuit;
    }

    private bool WantsToQuit()
    {
        //１回目の往路
        if(quitFlag == false)
        {
            //1回目の往路のときに、quitしたら再入しないように、フラグを立てる
            quitFlag = true;
            //Quitを行うためのメソッドを呼ぶ
            OnQuit();
            //1回目の往路
            //quitを許可しないと、アプリは終了しない
            return false;
        }
        //quitさせる
        return true;
    }

    /// <summary>
    /// Application.Quit is called only after both saves finish and one frame passes, and
    /// WantsToQuit then allows it.
    /// </summary>
    private async UniTask OnQuit()
    {
        //シーン遷移クラスのonSceneUnloadedを呼んで、破棄されるシーンでの処理をさせる
        AddressableSceneManager.instance.onSceneUnloaded?.Invoke();
        //SaveDataの中にあるセーブデータをセーブする
        //Settingのセーブデータをセーブする
        await GameConfig.instance.Save();
        //Statisticsのセーブデータをセーブする
        await StatisticsCounter.instance.SaveOnQuit();
        //1フレーム待たせる
        await UniTask.DelayFrame(1);
        //quitが許可されているので、quitさせる
        Application.Quit();
    }
    private async void Start()
    {
        //Initを始める
        await InitApplication();
    }

    /// <summary>
    /// Both save files are loaded before either result is checked, so the config is loaded even
    /// when the statistics read fails.
    /// </summary>
    private async UniTask InitApplication()
    {
        //Statistics
        Mine.Save.LoadStatus statsStatus = await StatisticsCounter.instance.Load();
        //GameConfig
        await GameConfig.instance.Load();

        //Statisticクラスのセーブデータロードの結果が失敗だったら
        if (statsStatus == Mine.Save.LoadStatus.FileReadFailed)
        {
            //以下の関数でエラーシーンに飛ばして、エラー処理を行う
            LoadFirstScene(errorScene);
            return;
        }
        //そうではない場合

        //GameConfigクラスのセーブデータがすでに使用されたことがあるゲームだったら
        if (GameConfig.instance.IsExists())
        {
            //以下の関数でfirstSceneに飛ばして、本編の処理を行う
            LoadFirstScene(firstScene);
        }
        else
        {
            //以下の関数で言語選択シーンに飛ばして、言語選択処理を行う
            LoadFirstScene(languageScene);
        }
    }

    private void LoadFirstScene(AssetReference reference)
    {
        AddressableSceneManager.instance.LoadFirstScene(reference);
    }
}
