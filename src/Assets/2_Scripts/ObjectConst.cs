/// <summary>
/// オブジェクト定数を定義するクラス
/// </summary>
public class ObjectConst
{
    /// <summary> ゲーム画面オブジェクト名 </summary>
    public const string OBJECT_GAME_SCREEN         = "GameScreen";
    /// <summary> データ管理オブジェクト名 </summary>
    public const string OBJECT_DATA_MANAGER        = "DataManager";
    /// <summary> 入力管理オブジェクト名 </summary>
    public const string OBJECT_INPUT_MANAGER       = "InputManager";
    /// <summary> シーン管理オブジェクト名 </summary>
    public const string OBJECT_SCENE_MANAGER       = "SceneManager";
    /// <summary> SE管理オブジェクト名 </summary>
    public const string OBJECT_SOUND_MANAGER       = "SoundManager";
    /// <summary> 通信管理オブジェクト名 </summary>
	public const string OBJECT_NETWORK_MANAGER     = "NetworkManager";
    /// <summary> 広告管理オブジェクト名 </summary>
	public const string OBJECT_AD_MANAGER          = "AdManager";
	/// <summary> バナー広告管理オブジェクト名 </summary>
	public const string OBJECT_HINT_BANNER_MANAGER = "HintBannerManager";
	/// <summary> 課金管理オブジェクト名 </summary>
	public const string OBJECT_PURCHASE_MANAGER    = "PurchaseManager";
	/// <summary> SNS管理オブジェクト名 </summary>
    public const string OBJECT_SNS_MANAGER         = "SNSManager";
	/// <summary> 出口広告管理オブジェクト名 </summary>
	public const string OBJECT_EXIT_AD_API_MANAGER = "ExitAdAPIManager";
	/// <summary> 応援アカウント管理オブジェクト名 </summary>
	public const string OBJECT_EXCHANGER_MANAGER = "ExchangerManager";
}
