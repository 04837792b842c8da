/// <summary>
/// プレファブ定数を定義するクラス
/// </summary>
public class PrefabConst
{
	/// <summary> シーンフェードプレハブ </summary>
	public const string SCENE_FADE                      = "Commons/SceneFade";

	/// <summary> ダイアログフェードプレハブ </summary>
	public const string DIALOG_FADE                     = "Commons/DialogFade";

	/// <summary> スクリーンボタンプレハブ </summary>
	public const string SCREEN_BUTTON                   = "Commons/ScreenButton";

	/// <summary> メインメニュープレハブ </summary>
	public const string MAIN_MENU                       = "Commons/MainMenu";

	/// <summary> ポイントラベルプレハブ </summary>
	public const string POINT_LABEL                     = "Commons/PointLabel";

	/// <summary> システムダイアログプレハブ </summary>
	public const string SYSTEM_DIALOG                   = "Commons/SystemDialog";

    /// <summary> クエストダイアログプレハブ </summary>
    public const string QUEST_DIALOG                    = "Commons/QuestDialog";

    /// <summary> ガイドブックダイアログプレハブ </summary>
    public const string GUIDE_BOOK_DIALOG               = "Commons/GuideBookDialog";

	/// <summary> 日記ダイアログプレハブ </summary>
	public const string DIARY_DIALOG                    = "Commons/DiaryDialog";

	/// <summary> チュートリアルダイアログプレハブ </summary>
    public const string TUTORIAL_DIALOG                 = "Commons/TutorialDialog";

	public const string TUTORIAL_CURSOR                 = "Commons/TutorialCursor";

	/// <summary> アイテムのスクロール+タブウィンドウプレハブ </summary>
    public const string ITEM_WINDOW_WITH_TAB            = "Commons/ItemWindowWithTab";

    /// <summary> アイテム一覧のスクロールウィンドウプレハブ </summary>
    public const string ITEM_SCROLLER                   = "Commons/ItemScroller";

    /// <summary> アイテムジェスチャープレハブ </summary>
    public const string ITEM_GESTURE                    = "Commons/ItemGesture";

    /// <summary> ページ数表示プレハブ </summary>
	public const string PAGE_INFO						= "Commons/PageInfo";

	/// <summary> タイトル（＋コンプリート率）プレハブ </summary>
    public const string COMPLETE_PERCENTAGE_TITLE       = "Commons/CompletePercentageTitle";

	/// <summary> スクロールバープレハブ </summary>
	public const string SCROLL_BAR						= "Commons/ScrollBar";

	/// <summary> 切り抜き付スクロールラッパーカメラプレハブ </summary>
	public const string SCISSOR_SCROLLER_CAMERA			= "Commons/ScissorScrollerCamera";

    /// <summary> ガイドブック解禁アニメーションプレハブ </summary>
	public const string NEW_GUIDE_BOOK_ANIMATION        = "Effects/NewGuideBookAnimation";

    /// <summary> ガイドブック解禁エフェクトプレハブ </summary>
    public const string NEW_GUIDE_BOOK_EFFECT           = "Effects/NewGuideBookEffect";

    /// <summary> レベルアップアニメプレハブ </summary>
    public const string LEVEL_UP_ANIMATION              = "Effects/LevelUpAnimation";

    /// <summary> レベルアップエフェクトプレハブ </summary>
    public const string LEVEL_UP_EFFECT                 = "Effects/LevelUp_hikari001";

    /// <summary> クエスト更新アニメプレハブ </summary>
    public const string NEW_QUEST_ANIMATION             = "Effects/NewQuestAnimation";

    /// <summary> クエスト更新エフェクトプレハブ </summary>
    public const string NEW_QUEST_EFFECT                = "Effects/NewQuestEffect";

    /// <summary> クエストクリアアニメプレハブ </summary>
    public const string CLEAR_QUEST_ANIMATION           = "Effects/ClearQuestAnimation";

    /// <summary> クエストクリアエフェクトプレハブ </summary>
    public const string CLEAR_QUEST_EFFECT              = "Effects/ClearQuestEffect";


	/// <summary> フォント１ </summary>
	public const string FONT_1                          = "Fonts/FOT-NewCinemaAStd-D";

	/// <summary> フォント２ </summary>
	public const string FONT_2                          = "Fonts/FOT-SlumpStd-DB";

	/// <summary> メインシーンタイトルプレハブ </summary>
	public const string MAIN_SCENE_TITLE                = "SceneTitles/MainSceneTitle";

	/// <summary> ラボラトリーシーンタイトルプレハブ </summary>
	public const string LABORATORY_SCENE_TITLE          = "SceneTitles/LaboratorySceneTitle";

    /// <summary> クエストシーンタイトルプレハブ </summary>
    public const string QUEST_SCENE_TITLE               = "SceneTitles/QuestSceneTitle";

    /// <summary> ガイドブックシーンタイトルプレハブ </summary>
    public const string GUIDE_BOOK_SCENE_TITLE          = "SceneTitles/GuideBookSceneTitle";

	/// <summary> 日記シーンタイトルプレハブ </summary>
	public const string DIARY_SCENE_TITLE               = "SceneTitles/DiarySceneTitle";

	/// <summary> ヘルプシーンタイトルプレハブ </summary>
	public const string HELP_SCENE_TITLE                = "SceneTitles/HelpSceneTitle";

	/// <summary> コード設定シーンタイトルプレハブ </summary>
	public const string CODE_SCENE_TITLE				= "SceneTitles/CodeSceneTitle";

	/// <summary> ラボラトリーメニュー背景プレハブ </summary>
	public const string LABORATORY_MENU_BG              = "Bg/LaboratoryMenuBg";

	/// <summary> ラボラトリー背景プレハブ </summary>
	public const string LABORATORY_BG                   = "Bg/LaboratoryBg";

	/// <summary> 本棚背景プレハブ </summary>
	public const string BOOK_SHELF_BG                   = "Bg/BookShelfBg";

	/// <summary> コード設定背景プレハブ </summary>
	public const string CODE_BG							= "Bg/CodeBg";

    /// <summary> おやぢ骨格プレハブ </summary>
    public const string OYAJI_SKELETON                  = "Oyajis/Oyaji_Skeleton";		// 選択しないケース用

    /// <summary> おやぢベビープレハブ </summary>
	public const string BABY_HEADER                     = "Oyajis/Baby_";
	/// <summary> おやぢプレハブ </summary>
	public const string OYAJI_HEADER                    = "Oyajis/Oyaji_";
	
	public const string OYAJI_2_HEADER					= "Oyajis2/Oyaji_";

	/// <summary> おやぢ花咲きプレハブ </summary>
	public const string FLOWER_HEADER                   = "Oyajis/Flower_";

	/// <summary> おやぢアイコンプレハブ </summary>
	public const string OYAJI_ICON_HEADER               = "OyajiIcons/OyajiIcon_";

	/// <summary> タイトル背景プレハブ </summary>
    public const string TITLE_BG                        = "TitleScene/TitleBg";
	/// <summary> タイトルボタンプレハブ </summary>
	public const string TITLE_BUTTON                    = "TitleScene/TitleButton";

	/// <summary> タイトルタッチ入力妨害プレハブ </summary>
	public const string TITLE_TOUCH_INTERCEPTOR         = "TitleScene/TitleTouchInterceptor";

	/// <summary> タップしろメッセージプレハブ </summary>
	public const string TOUCH_TO_START                  = "TitleScene/TouchToStart";

    /// <summary> タイトルメニューボタンプレハブ </summary>
    public const string TITLE_MENU_BUTTON               = "TitleScene/TitleMenuButton";
    /// <summary> タイトルメニューボタン2プレハブ </summary>
    public const string TITLE_MENU_BUTTON_2             = "TitleScene/TitleMenuButton2";
	/// <summary> タイトルメニューボタン3プレハブ </summary>
	public const string TITLE_MENU_BUTTON_3             = "TitleScene/TitleMenuButton3";
    /// <summary> おすすめゲーム一覧プレハブ </summary>
    public const string TITLE_GAME_FEAT_BUTTON          = "TitleScene/GameFeatButton";

	/// <summary> ルーム背景マネージャプレハブ </summary>
	public const string ROOM_BG_MANAGER                 = "MainScene/RoomBgManager";

	/// <summary> ケージ背景プレハブ </summary>
	public const string CAGE_BG                         = "MainScene/CageBg";
	/// <summary> 床木背景プレハブ </summary>
	public const string FLOOR_TREE_BG                   = "MainScene/FloorTreeBg";

	/// <summary> ケージ商品プレハブ </summary>
	public const string KIT_CAGE_HEADER                 = "Kits/Cage_";
	/// <summary> 床商品プレハブ </summary>
	public const string KIT_FLOOR_HEADER                = "Kits/Floor_";
	/// <summary> 木商品プレハブ </summary>
	public const string KIT_TREE_HEADER                 = "Kits/Tree_";

	/// <summary> 採集ボタンプレハブ </summary>
	public const string COLLECTION_BUTTON               = "MainScene/CollectButton";

	/// <summary> ケージジェスチャープレハブ </summary>
	public const string CAGE_GESTURE                    = "MainScene/CageGesture";

	/// <summary> レベルパネルプレハブ </summary>
	public const string LEVEL_PANEL                     = "MainScene/LevelPanel";

    /// <summary> アイテムスロットプレハブ </summary>
    public const string ITEM_SLOT                       = "MainScene/ItemSlot";

	/// <summary> 飲むボタン（炭酸）プレハブ </summary>
	public const string DRINK_BUTTON_1                  = "MainScene/DrinkButton1";
	/// <summary> 飲むボタン（緑茶）プレハブ </summary>
	public const string DRINK_BUTTON_2                  = "MainScene/DrinkButton2";
	/// <summary> 飲むボタン（スポーツドリンク）プレハブ </summary>
	public const string DRINK_BUTTON_3                  = "MainScene/DrinkButton3";
	/// <summary> 飲むボタン（コーヒー）プレハブ </summary>
	public const string DRINK_BUTTON_4                  = "MainScene/DrinkButton4";
	/// <summary> 飲むボタン（水）プレハブ </summary>
	public const string DRINK_BUTTON_5                  = "MainScene/DrinkButton5";

	/// <summary> アイテムボックスボタンプレハブ </summary>
	public const string ITEM_BOX_BUTTON                 = "MainScene/ItemBoxButton";

	/// <summary> おやぢマネージャープレハブ </summary>
	public const string OYAJI_MANAGER                   = "MainScene/OyajiManager";

	/// <summary> 降ってくる物マネージャプレハブ </summary>
	public const string DROP_BONUS_MANAGER              = "MainScene/DropBonusManager";

	/// <summary> おやぢカーソルマネージャープレハブ </summary>
	public const string OYAJI_CURSOR_MANAGER            = "MainScene/OyajiCursorManager";

    /// <summary> アイテムボックスタイトルプレハブ </summary>
    public const string ITEM_BOX_TITLE                  = "MainScene/ItemBoxTitle";
    /// <summary> アイテムボックスプレハブ </summary>
    public const string ITEM_BOX                        = "MainScene/ItemBox";
	/// <summary> アイテムボックスページプレハブ </summary>
	public const string ITEM_BOX_PAGE                   = "MainScene/ItemBoxPage";

	/// <summary> アイテムスロットウィンドウプレハブ </summary>
	public const string ITEM_SLOT_WINDOW                = "MainScene/ItemSlotWindow";

	/// <summary> コレクションウィンドウプレハブ </summary>
    public const string EVENT_WINDOW                    = "MainScene/EventWindow";

	/// <summary> キットボタンプレハブ </summary>
	public const string KIT_BUTTON                      = "LaboratoryMenuScene/KitButton";
	/// <summary> アイテムボタンプレハブ </summary>
	public const string ITEM_BUTTON                     = "LaboratoryMenuScene/ItemButton";
	/// <summary> おやぢボタンプレハブ </summary>
	public const string OYAJI_BUTTON                    = "LaboratoryMenuScene/OyajiButton";
    /// <summary> キャンペーンボタンプレハブ </summary>
    public const string POINT_BUTTON                    = "LaboratoryMenuScene/PointButton";

	/// <summary> キットショップタイトルプレハブ </summary>
	public const string KIT_SHOP_TITLE                  = "KitShopScene/KitShopTitle";
	/// <summary> キットタブメニュープレハブ </summary>
	public const string KIT_TAB_MENU                    = "KitShopScene/KitTabMenu";
	/// <summary> キットページプレハブ </summary>
	public const string KIT_PAGE                        = "KitShopScene/KitPage";
	/// <summary> ケージアイコンプレハブ </summary>
	public const string CAGE_ICON_HEADER                = "KitIcons/CageIcon_";
	/// <summary> 床アイコンプレハブ </summary>
	public const string FLOOR_ICON_HEADER               = "KitIcons/FloorIcon_";
	/// <summary> 木アイコンプレハブ </summary>
	public const string TREE_ICON_HEADER                = "KitIcons/TreeIcon_";

	/// <summary> アイテムショップタイトルプレハブ </summary>
	public const string ITEM_SHOP_TITLE                 = "ItemShopScene/ItemShopTitle";
	/// <summary> アイテムタブメニュープレハブ </summary>
	public const string ITEM_TAB_MENU                   = "ItemShopScene/ItemTabMenu";
	/// <summary> アイテムページプレハブ </summary>
	public const string ITEM_PAGE                       = "ItemShopScene/ItemPage";
	/// <summary> サプリアイコンプレハブ </summary>
	public const string SUPPLEMENT_ICON_HEADER          = "ItemIcons/SupplementIcon_";
	/// <summary> 石アイコンプレハブ </summary>
	public const string STONE_ICON_HEADER               = "ItemIcons/StoneIcon_";

	/// <summary> おやぢショップタイトルプレハブ </summary>
	public const string OYAJI_SHOP_TITLE                = "OyajiShopScene/OyajiShopTitle";
	/// <summary> アイテムウィンドウ（タブ無し）プレハブ </summary>
	public const string ITEM_WINDOW_NO_TAB              = "OyajiShopScene/ItemWindowNoTab";
	/// <summary> おやぢページプレハブ </summary>
	public const string OYAJI_PAGE                      = "OyajiShopScene/OyajiPage";

	/// <summary> ポイントショップタイトルプレハブ </summary>
	public const string POINT_SHOP_TITLE                = "PointShopScene/PointShopTitle";
	/// <summary> ポイントページプレハブ </summary>
	public const string POINT_PAGE                      = "PointShopScene/PointPage";

	/// <summary> ポイントアイコンプレハブ </summary>
	public const string POINT_ICON                      = "PointShopScene/PointIcon";

    /// <summary> クエストウィンドウプレハブ </summary>
    public const string QUEST_WINDOW                    = "QuestScene/QuestWindow";

    /// <summary> クエストタブメニュープレハブ </summary>
    public const string QUEST_TAB_MENU                  = "QuestScene/QuestTabMenu";

    /// <summary> クエスト一覧のスクロールウィンドウプレハブ </summary>
    public const string QUEST_SCROLLER                  = "QuestScene/QuestScroller";

    /// <summary> クエストボタンプレハブ </summary>
    public const string QUEST_BUTTON                    = "QuestScene/QuestButton";

	/// <summary> ガイドブックタイトルプレハブ </summary>
	public const string GUIDE_BOOK_MENU_TITLE           = "GuideBookMenuScene/GuideBookMenuTitle";

    /// <summary> ガイドブックメニュージェスチャープレハブ </summary>
    public const string GUIDE_BOOK_MENU_GESTURE         = "GuideBookMenuScene/GuideBookMenuGesture";

    /// <summary> ガイドブックメニュースクロールウィンドウプレハブ </summary>
    public const string GUIDE_BOOK_MENU_SCROLLER        = "GuideBookMenuScene/GuideBookMenuScroller";

	/// <summary> ガイドブックメニューページプレハブ </summary>
	public const string GUIDE_BOOK_MENU_PAGE            = "GuideBookMenuScene/GuideBookMenuPage";

    /// <summary> ガイドブックジェスチャープレハブ </summary>
    public const string GUIDE_BOOK_GESTURE              = "GuideBookScene/GuideBookGesture";

    /// <summary> ガイドブックジェスチャープレハブ(ダイアログ用) </summary>
    public const string GUIDE_BOOK_DIALOG_GESTURE       = "GuideBookScene/GuideBookDialogGesture";

    /// <summary> ガイドブックスクロールウィンドウプレハブ </summary>
    public const string GUIDE_BOOK_SCROLLER             = "GuideBookScene/GuideBookScroller";

    /// <summary> ガイドブックダイアログのスクロールウィンドウプレハブ </summary>
    public const string GUIDE_BOOK_DIALOG_SCROLLER      = "GuideBookScene/GuideBookDialogScroller";

	/// <summary> ガイドブックページプレハブ </summary>
	public const string GUIDE_BOOK_PAGE                 = "GuideBookScene/GuideBookPage";

	/// <summary> 日記ジェスチャープレハブ </summary>
	public const string DIARY_GESTURE                   = "DiaryScene/DiaryGesture";

	/// <summary> 日記スクロールウィンドウプレハブ </summary>
	public const string DIARY_SCROLLER                  = "DiaryScene/DiaryScroller";

	/// <summary> 日記ページプレハブ </summary>
	public const string DIARY_PAGE                      = "DiaryScene/DiaryPage";

	/// <summary> ヘルプウィンドウプレハブ </summary>
	public const string HELP_WINDOW                     = "HelpScene/HelpWindow";
	/// <summary> ヘルプウィンドウ［小］プレハブ </summary>
	public const string HELP_WINDOW_BOTTOM              = "HelpScene/HelpWindowBottom";

	/// <summary> ヘルプスクロールウィンドウプレハブ </summary>
	public const string HELP_SCROLLER                   = "HelpScene/HelpScroller";

	/// <summary> ヘルプメニューボタンプレハブ </summary>
	public const string HELP_MENU_BUTTON                = "HelpScene/HelpMenuButton";

	/// <summary> ヘルプ戻るボタンプレハブ </summary>
	public const string HELP_BACK_BUTTON                = "HelpScene/HelpBackButton";

	/// <summary> ヘルプタイトルプレハブ </summary>
	public const string HELP_TITLE                      = "HelpScene/HelpTitle";

	/// <summary> コード設定入力インプットフィールドプレハブ </summary>
	public const string CODE_INPUT                      = "CodeScene/CodeInput";
	
	/// <summary> 閉じるボタンプレハブ </summary>
	public const string CLOSE_BUTTON                    = "SystemButtons/CloseButton";

	/// <summary> 戻るボタンプレハブ </summary>
	public const string BACK_BUTTON                     = "SystemButtons/BackButton";

	/// <summary> 使うボタンプレハブ </summary>
	public const string USE_BUTTON                      = "SystemButtons/UseButton";

    /// <summary> 購入ボタンプレハブ </summary>
    public const string BUY_BUTTON                      = "SystemButtons/BuyButton";

    /// <summary> はいボタンプレハブ </summary>
    public const string YES_BUTTON                      = "SystemButtons/YesButton";

    /// <summary> いいえボタンプレハブ </summary>
    public const string NO_BUTTON                       = "SystemButtons/NoButton";

    /// <summary> 送るボタンプレハブ </summary>
    public const string SEND_BUTTON                     = "SystemButtons/SendButton";

    /// <summary> ツイートボタンプレハブ </summary>
    public const string TWEET_BUTTON                    = "SystemButtons/TweetButton";

    /// <summary> ラインボタンプレハブ </summary>
    public const string LINE_BUTTON                     = "SystemButtons/LineButton";

    /// <summary> 左矢印ボタンプレハブ </summary>
    public const string LEFT_ARROW_BUTTON               = "SystemButtons/LeftArrowButton";

    /// <summary> 右矢印ボタンプレハブ </summary>
	public const string RIGHT_ARROW_BUTTON              = "SystemButtons/RightArrowButton";

	/// <summary> 小さい左矢印ボタンプレハブ </summary>
	public const string LEFT_ARROW_MINI_BUTTON          = "SystemButtons/LeftArrowMiniButton";

	/// <summary> 小さい右矢印ボタンプレハブ </summary>
	public const string RIGHT_ARROW_MINI_BUTTON         = "SystemButtons/RightArrowMiniButton";
}
