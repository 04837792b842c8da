using UnityEngine;

/// <summary>
/// アプリケーション全体で利用する定数を定義するクラス
/// </summary>
public class AppConst
{
    /// <summary> バージョン（メジャー） </summary>
    public const int PROGRAM_MAJOR_VERSION = 1;
    /// <summary> バージョン（マイナー） </summary> 
    public const int PROGRAM_MINOR_VERSION = 10;

    /// <summary> Androidのパッケージ名 </summary>
    public const string ANDROID_PACKAGE_NAME = "jp.co.lanvivia.oyajikit";

    /// <summary> AppStoreへのリンク </summary>
    public const string IOS_APP_LINK = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APP_ID&mt=8&type=Purple+Software";
    /// <summary> おすすめゲーム一覧ページ </summary>
    public const string IOS_APP_LIST_LINK = "http://catalog.lanvivia.co.jp";

    /// <summary> 公式のツイッターのアドレス </summary>
    public const string TWITTER_OFFICIAL_URL = "https://twitter.com/jaldeNia";

    /// <summary> ガイドブック最大ページ数 </summary>
    public const int MAX_GUDIE_BOOK_MENU_NUM = 12;

    /// <summary> 日記最大数 </summary>
    public const int MAX_DIARY_NUM = 300;
    /// <summary> おやぢ最大数 </summary>
    public const int MAX_OYAJI_NUM = 300;
    /// <summary> クエスト最大数 </summary>
    public const int MAX_QUEST_NUM = 1500;

    /// <summary> ケージ最大数 </summary>
    public const int MAX_CAGE_KIT_NUM = 24;
    /// <summary> 床最大数 </summary>
    public const int MAX_FLOOR_KIT_NUM = 24;
    /// <summary> 木最大数 </summary>
    public const int MAX_TREE_KIT_NUM = 24;
    /// <summary> 栄養剤最大数 </summary>
    public const int MAX_SUPPLEMENT_NUM = 24;
    /// <summary> 石最大数 </summary>
    public const int MAX_STONE_NUM = 24;

    /// <summary> ゲージ最大数 </summary>
    public const int MAX_FLOOR_SPACE_NUM = 10;
    /// <summary> 木スペース最大数 </summary>
    public const int MAX_TREE_SPACE_NUM = 10;
    /// <summary> アイテムスロット最大数 </summary>
    public const int MAX_ITEM_SLOT_NUM = 6;

    /// <summary> ポイント最大値 </summary>
    public const int MAX_POINT = 999999;
    /// <summary> レベル最大値 </summary>
    public const int MAX_LEVEL = 998;
    /// <summary> 採集最大値 </summary>
    public const int MAX_COLLECT_NUM = 999999;
    /// <summary> アイテム最大値 </summary>
    public const int MAX_ITEM_NUM = 99;

    /// <summary> ユーザのコード最大文字数 </summary>
    public const int MAX_CODE_LENGTH = 16;
}
