/// <summary>
/// リソースのパスを定義するクラス
/// </summary>
public class PathConst
{
	/// <summary> エディタ上の保存先 </summary>
	public const string PATH_EDITOR_LOCAL_STORE       = "./LocalData";

    /// <summary> プレハブのパス </summary>
    public const string PATH_PREFABS                  = "Prefabs/";

    /// <summary> 日記イベントのパス </summary>
    public const string PATH_DIARY_EVENTS             = "DiaryEvents/";
	/// <summary> 日記イベント2のパス </summary>
	public const string PATH_DIARY_EVENTS_2           = "DiaryEvents2/";

    /// <summary> マスタデータのパス </summary>
    public const string PATH_MASTER_DATA              = "MasterData/";

    /// <summary> ヘルプデータのパス </summary>
	public const string PATH_HELPS                    = "Helps/";

    /// <summary> チュートリアルデータのパス </summary>
	public const string PATH_TUTORIAL                 = "Tutorials/";

	/// <summary> おやぢファイル（ヘッダ部のみ） </summary>
	public const string OYAJI_FILE_NAME_HEADER         = "Oyaji_";

    /// <summary> サーバ用画像ファイルの拡張子 </summary>
    public const string SERVER_IMAGE_FILE_EXTENSION    = ".img";

    /// <summary> ケージ画像ファイル名フォーマット </summary>
    public const string CAGE_IMAGE_FILE_NAME_FORMAT    = "cage_{0:D2}.img";

    /// <summary> 床画像ファイル名フォーマット </summary>
    public const string FLOOR_IMAGE_FILE_NAME_FORMAT   = "floor_{0:D2}.img";

    /// <summary> 木画像ファイル名フォーマット </summary>
    public const string TREE_IMAGE_FILE_NAME_FORMAT    = "tree_{0:D2}.img";

    /// <summary> 研究室背景画像ファイル名 </summary>
    public const string BG_LABO_01                     = "bg_labo_01.img";
}
