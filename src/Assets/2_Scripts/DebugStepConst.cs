/// <summary>
/// デバック用の定数を定義するクラス
/// </summary>
public class DebugStepConst
{
	/// <summary> 初期化シーンの初期化 </summary>
	public const int INIT_SCENE_INIT_STEP              = 10000;

	/// <summary> タイトルシーンの初期化 </summary>
    public const int TITLE_SCENE_INIT_STEP             = 20000;

	/// <summary> メインシーンの初期化 </summary>
	public const int MAIN_SCENE_INIT_STEP              = 30000;
	/// <summary> メインシーンの前処理 </summary>
	public const int MAIN_SCENE_PREPROC_STEP           = 31000;

	/// <summary> ラボラトリーメニューシーンの初期化 </summary>
	public const int LABORATORY_MENU_SCENE_INIT_STEP   = 40000;

    /// <summary> キットショップシーンの初期化 </summary>
    public const int KITSHOP_SCENE_INIT_STEP           = 50000;
    /// <summary> アイテムショップシーンの初期化 </summary>
    public const int ITEMSHOP_SCENE_INIT_STEP          = 60000;
    /// <summary> おやぢショップシーンの初期化 </summary>
    public const int OYAJISHOP_SCENE_INIT_STEP         = 70000;
    /// <summary> ポイントショップシーンの初期化 </summary>
    public const int POINTSHOP_SCENE_INIT_STEP         = 80000;

	/// <summary> クエストシーンの初期化 </summary>
	public const int QUEST_SCENE_INIT_STEP             = 90000;

    /// <summary> ガイドブックメニューシーンの初期化 </summary>
    public const int GUIDEBOOK_MENU_SCENE_INIT_STEP    = 100000;

	/// <summary> ガイドブックシーンの初期化 </summary>
	public const int GUIDEBOOK_SCENE_INIT_STEP         = 110000;

    /// <summary> 日記シーンの初期化 </summary>
	public const int DIARY_SCENE_INIT_STEP             = 120000;

	/// <summary> ヘルプシーンの初期化 </summary>
	public const int HELP_SCENE_INIT_STEP              = 130000;

}
