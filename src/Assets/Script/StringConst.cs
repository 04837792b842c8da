/*
 * Holds the game's user-facing text as shared constants. Single strings and format patterns are
 * const fields, and multi-line dialog messages are static string arrays with one element per
 * displayed line. Placeholders such as {0} live inside individual elements and are filled with
 * string.Format. Some lines begin with an inline [CMD]color:2[CMD] command that is part of the
 * string text itself.
 */
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// Const values are copied into calling code at compile time, so changing one requires rebuilding
/// its callers. The static arrays are single shared instances, so writing to an element changes it
/// for every reader.
/// </summary>
public static class StringConst
{
		// --- おやじ図鑑
	public const string TITLE_MENU_PLAY_MORE = "もっと遊ぶ";
	public const string TITLE_MENU_REVIEW = "レビュー";
	public const string TITLE_MENU_TWITTER = "おやじをフォローする";
	public const string PUBLISHER_NAME = "株式会社サンプル";
	public const string APP_NAME = "おやじ観察キット";
	public const string EXIT_AD_LABEL = "サンプルのゲーム";

	/// <summary>
	/// One placeholder. Formatting it with a habitat name inserts that name after the colon.
	/// </summary>
	public const string BIRTH_KIT_FORMAT = "主な生息環境：{0}";

	// --- 宿題メニュー
	public const string QUEST_REWARD_CAGE = "新しいケージ";
	public const string QUEST_REWARD_FLOOR = "新しい床材";
	public const string QUEST_REWARD_TREE = "新しい登り木";
	public const string QUEST_REWARD_SUPPLEMENT = "新しいサプリ";
	public const string QUEST_REWARD_STONE = "新しいパワーストーン";
	public const string QUEST_REWARD_HINT = "おやじの飼育ヒント";
	/// <summary>
	/// For example, 500 gives "500DP".
	/// </summary>
	public const string QUEST_REWARD_POINT_FORMAT = "{0}DP";
	public const string QUEST_REWARD_SEPARATOR = " / ";
	/// <summary>
	/// The first argument appears before the slash and the second after it. For example, 3 and 5
	/// give "（達成 3/5）".
	/// </summary>
	public const string QUEST_ACHIEVEMENT_FORMAT = "（達成 {0}/{1}）";

	// --- 宿題クリアダイアログ
	public const string QUEST_REWARD_TITLE = "[CMD]color:2[CMD]宿題クリアボーナス！";
	public const string QUEST_GET_ITEM_FORMAT = "【{0}】";
	public const string QUEST_GET_POINT_FORMAT = "【{0}DP】";
	public const string QUEST_GET_MESSAGE = "をプレゼントじゃ！";

	// --- 使用中のアイテム表示
	public const string ITEM_NAME_FORMAT = "【{0}】";

	/// <summary>
	/// Three placeholders are filled in order, and each \n is a real newline between them in the
	/// body.
	/// </summary>
	public static string SYSTEM_ERROR_MAIL_FORMAT = "mailto:support@publisher.example?subject=OYAJI ERROR&body=編集せず、このままお送りください。\n{0}\n{1}\n{2}";

	// --- 手帳の宿題

	public static string[] QUEST_DESCRIPTION_COLLECT_OYAJI_FORMAT_1 = { "{0}", "{0:D3}を埋めよう" };
	/// <summary>
	/// Both placeholders are in the first line, and the second line is fixed text.
	/// </summary>
	public static string[] QUEST_DESCRIPTION_COLLECT_OYAJI_FORMAT_2 = { "{0}を{1}人", "回収しよう" };
	public static string[] QUEST_DESCRIPTION_COLLECT_FLOWER_FORMAT = { "花を{0}本", "回収しよう" };
	public static string[] QUEST_DESCRIPTION_COLLECT_SICK_FORMAT = { "病気のおやじを{0}人", "回収しよう" };
	public static string[] QUEST_DESCRIPTION_LEVEL_FORMAT = { "観察レベルを", "LV{0}にしよう" };
	/// <summary>
	/// {0:D3} pads to three digits, so diary 43 gives "観察日記043を".
	/// </summary>
	public static string[] QUEST_DESCRIPTION_DIARY_FORMAT = { "観察日記{0:D3}を", "発生させよう" };
	public static string[] QUEST_DESCRIPTION_CHANGE_CAGE = { "新しいケージを", "使ってみよう" };
	public static string[] QUEST_DESCRIPTION_CHANGE_FLOOR = { "新しい床材を", "使ってみよう" };
	public static string[] QUEST_DESCRIPTION_CHANGE_TREE = { "新しい登り木を", "使ってみよう" };
	public static string[] QUEST_DESCRIPTION_USE_ITEM_FORMAT = { "{0}を{1}個", "使ってみよう" };
	public static string[] QUEST_TWEET_FORMAT = { "学習の成果を{0}回", "共有してみよう" };
	public static string[] QUEST_GOLD_MEDAL_FORMAT = { "図鑑の金メダルを", "{0}個集めよう" };

	// --- 研究室から受け取ったメッセージ

	public static string[] QUEST_UNLOCK_CAGE = { "新しいケージが", "完成したぞい！", "研究室へくるのじゃ" };
	public static string[] QUEST_UNLOCK_FLOOR = { "新しい床材が", "完成したぞい！", "研究室へくるのじゃ" };
	public static string[] QUEST_UNLOCK_TREE = { "新しい登り木が", "完成したぞい！", "研究室へくるのじゃ" };
	public static string[] QUEST_UNLOCK_SUPPLEMENT = { "新しいサプリが", "完成したぞい！", "研究室へくるのじゃ" };
	public static string[] QUEST_UNLOCK_STONE = { "新しいパワーストーンが", "完成したぞい！", "研究室へくるのじゃ" };
	public static string[] QUEST_UNLOCK_HINT = { "おやじの飼育ヒントを", "ゲットしたぞ！", "観察日記をチェックじゃ" };

	// --- 飲み物のダイアログ

	public static string[] TIME_ERROR_MESSAGE = { "なんじゃ！？", "時間が巻き戻っておるぞ！", "あと{0}分待つのじゃ！" };
	public static string[] NETWORK_RETRY_MESSAGE = { "通信エラーじゃ", "もう一度試してみるかの？" };

	// --- 飲み物使用時
	public static string[] USE_DRINK_CONFIRM = { "{0}を", "使うのじゃな？" };
	public static string[] NO_COLLECT_OYAJI_MESSAGE = { "回収できるおやじが", "おらんようじゃな" };

	// --- レベルアップダイアログ
	public static string[] LEVEL_UP_BONUS_UNLOCK_CAGE = { "[CMD]color:2[CMD]レベルアップボーナス！", "新しいケージが", "完成したぞい！", "研究室へくるのじゃ" };
	public static string[] LEVEL_UP_BONUS_UNLOCK_FLOOR = { "[CMD]color:2[CMD]レベルアップボーナス！", "新しい床材が", "完成したぞい！", "研究室へくるのじゃ" };
	public static string[] LEVEL_UP_BONUS_UNLOCK_TREE = { "[CMD]color:2[CMD]レベルアップボーナス！", "新しい登り木が", "完成したぞい！", "研究室へくるのじゃ" };
	public static string[] LEVEL_UP_BONUS_UNLOCK_SUPPLEMENT = { "[CMD]color:2[CMD]レベルアップボーナス！", "新しいサプリが", "完成したぞい！", "研究室へくるのじゃ" };
	public static string[] LEVEL_UP_BONUS_UNLOCK_STONE = { "[CMD]color:2[CMD]レベルアップボーナス！", "新しいパワーストーンが", "完成したぞい！", "研究室へくるのじゃ" };
	/// <summary>
	/// The placeholder is in the second element, not the first, because the heading comes first.
	/// </summary>
	public static string[] LEVEL_UP_BONUS_GET_ITEM = { "[CMD]color:2[CMD]レベルアップボーナス！", "【{0}】", "をプレゼントじゃ！" };
	public static string[] LEVEL_UP_BONUS_GET_POINT = { "[CMD]color:2[CMD]レベルアップボーナス！", "【{0}DP】", "をプレゼントじゃ！" };

	// --- ドロップダイアログ

	public static string[] DROP_BONUS_GET_ITEM = { "[CMD]color:2[CMD]ドロップボーナス！", "【{0}】", "をゲットじゃ！" };
	public static string[] DROP_BONUS_GET_POINT = { "[CMD]color:2[CMD]ドロップボーナス！", "【{0}DP】", "をゲットじゃ！" };

	// --- ポイントショップ
	public static string[] CANT_PURCHASE_MESSAGE_ANDROID = { "この端末ではポイント追加", "できないようじゃ" };
	public static string[] CANT_PURCHASE_MESSAGE_IOS = { "アプリ内課金が制限", "されておるようじゃ", "端末の設定を確認するのじゃ" };

	// --- 購入ダイアログ

	public static string[] BUY_CAGE_CONFIRM = { "【{0}】", "飼育可能数:{0}", "ｱｲﾃﾑｽﾛｯﾄ数:{0}", "", "これを買うのじゃな？" };
	public static string[] BUY_FLOOR_CONFIRM = { "【{0}】", "新しいおやじが", "生まれるかもしれんの", "", "これを買うのじゃな？" };
	public static string[] BUY_TREE_CONFIRM = { "【{0}】", "新しいおやじが", "生まれるかもしれんの", "", "これを買うのじゃな？" };

	/// <summary>
	/// Same layout as BUY_CAGE_CONFIRM; only the final line differs.
	/// </summary>
	public static string[] CURRENT_CAGE_MESSAGE = { "【{0}】", "飼育可能数:{0}", "ｱｲﾃﾑｽﾛｯﾄ数:{0}", "", "使用中のケージじゃ" };
	public static string[] CURRENT_FLOOR_MESSAGE = { "【{0}】", "使用中の床材じゃ" };
	public static string[] CURRENT_TREE_MESSAGE = { "【{0}】", "使用中の登り木じゃ" };

	public static string[] NO_POINT_MESSAGE = { "ポイントが足りないようじゃ" };

	// --- 箱から出すとき
	public static string[] USE_BOUGHT_KIT_CONFIRM = { "さっそく使ってみるかの？" };

	// --- アイテム
	public static string[] USE_CAGE_CONFIRM = { "【{0}】", "飼育可能数:{0}", "ｱｲﾃﾑｽﾛｯﾄ数:{0}", "", "これを使うのじゃな？" };
	public static string[] USE_FLOOR_CONFIRM = { "【{0}】", "新しいおやじが", "生まれるかもしれんの", "", "これを使うのじゃな？" };
	public static string[] USE_TREE_CONFIRM = { "【{0}】", "新しいおやじが", "生まれるかもしれんの", "", "これを使うのじゃな？" };
	public static string[] CHANGE_CAGE_CONFIRM = { "飼育中のおやじや", "使用中のアイテムは", "消えてしまうぞ！", "それでもよいかの？" };

	public static string[] DOWNLOAD_OYAJI_CONFIRM = { "この観察キットを使うには", "ダウンロードが必要じゃ", "開始してもよいかの？" };
	public static string[] FULL_STORAGE_MESSAGE = { "端末の保存領域が", "いっぱいのようじゃ" };
	public static string[] UNLOCK_GUIDE_BOOK_MESSAGE = { "新しいおやじ図鑑を", "追加したぞい！" };
	public static string[] BUY_ITEM_CONFIRM = { "", "これを買うのじゃな？" };
	public static string[] MAX_ITEM_MESSAGE = { "これ以上もてないようじゃ" };

	/// <summary>
	/// Only the first line is uncolored, and the other three carry the color prefix.
	/// </summary>
	public static string[] PURCHASE_POINT_CONFIRM = {
		"これを買うのじゃな？",
		"[CMD]color:2[CMD]※アプリを削除すると",
		"[CMD]color:2[CMD]購入したポイントは",
		"[CMD]color:2[CMD]消えてしまいます"
	};

	public static string[] PURCHASE_ERROR_MESSAGE = { "購入に失敗したようじゃ" };
	public static string[] PURCHASE_RETRY_CONFIRM = { "未完了の購入処理が", "あるようじゃ", "処理をつづけるかの？" };

	public static string[] MAX_POINT_MESSAGE = { "これ以上ポイントは", "増やせないようじゃ" };
	public static string[] GOTO_SHOP_CONFIRM = { "", "研究室へ買いに行くかの？" };

	// --- アイテム画面でアイテム使用時のダイアログ
	public static string[] USE_ITEM_CONFIRM = { "", "これを使うのじゃな？" };
	public static string[] REMOVE_ITEM_CONFIRM = { "このアイテムを外すかの？", "[CMD]color:2[CMD]※アイテムはなくなります" };
	public static string[] FULL_ITEM_SLOT_MESSAGE = { "アイテムスロットに", "空きがないようじゃな", "しばらく待つのじゃ" };

	/// <summary>
	/// The SAME_EFFECT_TYPE_SUPPLEMENT messages 1 to 3 share lines two to five and differ only in
	/// their first line.
	/// </summary>
	public static string[] SAME_EFFECT_TYPE_SUPPLEMENT_MESSAGE_1 = { "元気系のサプリが", "すでに使われておるぞ",
		"置き換えてもよいかの？",
		"[CMD]color:2[CMD]※使用中のサプリは",
		"[CMD]color:2[CMD]なくなります"
	};

	public static string[] SAME_EFFECT_TYPE_SUPPLEMENT_MESSAGE_2 = { "幸運系のサプリが", "すでに使われておるぞ",
		"置き換えてもよいかの？",
		"[CMD]color:2[CMD]※使用中のサプリは",
		"[CMD]color:2[CMD]なくなります"
	};

	public static string[] SAME_EFFECT_TYPE_SUPPLEMENT_MESSAGE_3 = { "栄養系のサプリが", "すでに使われておるぞ",
		"置き換えてもよいかの？",
		"[CMD]color:2[CMD]※使用中のサプリは",
		"[CMD]color:2[CMD]なくなります"
	};

	/// <summary>
	/// The stone variants 1 to 4 follow the same pattern as the supplement ones, differing only in
	/// the first line.
	/// </summary>
	public static string[] SAME_EFFECT_TYPE_STONE_MESSAGE_1 = { "温度系のストーンが", "すでに使われておるぞ",
		"置き換えてもよいかの？",
		"[CMD]color:2[CMD]※使用中のストーンは",
		"[CMD]color:2[CMD]なくなります"
	};

	public static string[] SAME_EFFECT_TYPE_STONE_MESSAGE_2 = { "湿度系のストーンが", "すでに使われておるぞ",
		"置き換えてもよいかの？",
		"[CMD]color:2[CMD]※使用中のストーンは",
		"[CMD]color:2[CMD]なくなります"
	};

	public static string[] SAME_EFFECT_TYPE_STONE_MESSAGE_3 = { "時刻系のストーンが", "すでに使われておるぞ",
		"置き換えてもよいかの？",
		"[CMD]color:2[CMD]※使用中のストーンは",
		"[CMD]color:2[CMD]なくなります"
	};

	public static string[] SAME_EFFECT_TYPE_STONE_MESSAGE_4 = { "菌系のストーンが", "すでに使われておるぞ",
		"置き換えてもよいかの？",
		"[CMD]color:2[CMD]※使用中のストーンは",
		"[CMD]color:2[CMD]なくなります"
	};

	// --- おやじ回収ダイアログ
	public static string[] USE_OYAJI_CONFIRM = { "", "このおやじを飼育", "するのじゃな？" };
	public static string[] FULL_FLOOR_MESSAGE = { "床にスペースが", "ないようじゃな" };
	public static string[] FULL_TREE_MESSAGE = { "登り木にスペースが", "ないようじゃな" };
	public static string[] GET_NEW_HINT_MESSAGE = { "おやじの飼育ヒントを", "ゲットしたぞ！", "観察日記をチェックじゃ" };

	// --- プロダクトコード
	public static string[] CODE_LENGTH_ZERO_MESSAGE = { "プロダクトコードを", "入力するのじゃ" };
	public static string[] INVALID_CODE_MESSAGE = { "正しいプロダクトコードを", "入力するのじゃ" };
	public static string[] PRODUCT_CODE_UNLOCK_CAGE = { "新しいケージを", "ゲットしたぞい！", "研究室へくるのじゃ" };
	public static string[] PRODUCT_CODE_UNLOCK_FLOOR = { "新しい床材を", "ゲットしたぞい！", "研究室へくるのじゃ" };
	public static string[] PRODUCT_CODE_UNLOCK_TREE = { "新しい登り木を", "ゲットしたぞい！", "研究室へくるのじゃ" };
	public static string[] PRODUCT_CODE_UNLOCK_SUPPLEMENT = { "新しいサプリを", "ゲットしたぞい！", "研究室へくるのじゃ" };
	public static string[] PRODUCT_CODE_UNLOCK_STONE = { "新しいパワーストーンを", "ゲットしたぞい！", "研究室へくるのじゃ" };
	public static string[] PRODUCT_CODE_GET_ITEM = { "【{0}】", "をプレゼントじゃ！" };
	public static string[] PRODUCT_CODE_GET_POINT = { "【{0}DP】", "をプレゼントじゃ！" };

	// --- ツイート文章

	public static string[] TWEET_GUIDE_BOOK_FORMAT = { "「{0}」ゲットだぜ！" };
	public static string[] TWEET_DIARY_FORMAT = { "「{0}」" };
	/// <summary>
	/// Same two-line shape as LINE_COMMON_MESSAGE, but the second element here starts with "#".
	/// </summary>
	public static string[] TWEET_COMMON_MESSAGE = { "http://download.example/app", "#おやじ観察キット" };

	public static string[] LINE_COMMON_MESSAGE = { "http://download.example/app", "おやじ観察キット" };

	public static string[] TWEET_ERROR_MESSAGE = { "ツイートに失敗したようじゃ" };
	public static string[] LINE_ERROR_MESSAGE = { "LINEがインストール", "されていないようじゃ" };

	// --- ゲーム終了時のダイアログ
	public static string[] EXIT_APP_CONFIRM = { "ゲームを終了", "するのじゃな？" };

	// --- おまけパック
	public static string[] NEW_PACKAGE_UNLOCK_FLOOR = { "[CMD]color:2[CMD]【追加パック】", "新しい床材を", "ゲットしたぞい！", "研究室へくるのじゃ" };
	public static string[] NEW_PACKAGE_UNLOCK_TREE = { "[CMD]color:2[CMD]【追加パック】", "新しい登り木を", "ゲットしたぞい！", "研究室へくるのじゃ" };
}
