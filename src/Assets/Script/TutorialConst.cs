/*
 * Numbers the tutorials, their message ids, the screen rectangles for the tutorial cursor, and the
 * fixed ids tied to tutorial steps. Tutorial ids run 0 to 7 with TUTORIAL_NUM as the count, while
 * message ids are grouped in blocks of ten per tutorial. Each cursor target is a set of X, Y, W
 * and H values with negative Y.
 */
using UnityEngine;

public class TutorialConst
{
	/// <summary>
	/// The ids are consecutive from 0, and TUTORIAL_NUM (8) equals their count. A new tutorial
	/// needs the next id and a matching increase of TUTORIAL_NUM.
	/// </summary>
	public const int TUTORIAL_INTRO = 0;
	public const int TUTORIAL_DIARY_1 = 1;
	public const int TUTORIAL_DIARY_2 = 2;
	public const int TUTORIAL_TREE = 3;
	public const int TUTORIAL_ITEM = 4;
	public const int TUTORIAL_FLOWER = 5;
	public const int TUTORIAL_SICK = 6;
	public const int TUTORIAL_TWEET = 7;
	public const int TUTORIAL_NUM = 8;

	/// <summary>
	/// These are static rather than const, so they can change at runtime and cannot be used as
	/// switch case labels.
	/// </summary>
	public static int TUTORIAL_DRINK_ID = 2;
	public static int TUTORIAL_OYAJI_ID = 0;

	/// <summary>
	/// A permutation of 0 to 4, so no two entries hold the same value.
	/// </summary>
	public static int[] TUTORIAL_INTRO_BABY_POSITION_TABLE = {
		1,
		3,
		4,
		0,
		2
	};

	// --- ゲーム説明
	public const int TUTORIAL_MESSAGE_INTRO_1 = 0;
	public const int TUTORIAL_MESSAGE_INTRO_2 = 1;
	public const int TUTORIAL_MESSAGE_INTRO_3 = 2;
	public const int TUTORIAL_MESSAGE_INTRO_4 = 3;
	public const int TUTORIAL_MESSAGE_INTRO_5 = 4;
	public const int TUTORIAL_MESSAGE_INTRO_6 = 5;
	public const int TUTORIAL_MESSAGE_INTRO_7 = 6;
	public const int TUTORIAL_MESSAGE_INTRO_8 = 7;
	public const int TUTORIAL_MESSAGE_INTRO_9 = 8;
	public const int TUTORIAL_MESSAGE_INTRO_10 = 9;
	public const int TUTORIAL_MESSAGE_INTRO_11 = 10;

	// --- 観察日記：観察のしかた
	public const int TUTORIAL_MESSAGE_DIARY_1_1 = 30;

	/// <summary>
	/// The second diary block continues directly from 30 rather than starting a new ten.
	/// </summary>
	public const int TUTORIAL_MESSAGE_DIARY_2_1 = 31;
	public const int TUTORIAL_MESSAGE_DIARY_2_2 = 32;
	public const int TUTORIAL_MESSAGE_DIARY_2_3 = 33;

	// --- 登り木
	public const int TUTORIAL_MESSAGE_TREE_1 = 40;
	public const int TUTORIAL_MESSAGE_TREE_2 = 41;
	public const int TUTORIAL_MESSAGE_TREE_3 = 42;
	public const int TUTORIAL_MESSAGE_TREE_4 = 43;

	// --- アイテム
	public const int TUTORIAL_MESSAGE_ITEM_1 = 50;
	public const int TUTORIAL_MESSAGE_ITEM_2 = 51;

	// --- 花
	public const int TUTORIAL_MESSAGE_FLOWER_1 = 60;

	// --- 病気
	public const int TUTORIAL_MESSAGE_SICK_1 = 61;

	// --- ツイート
	public const int TUTORIAL_MESSAGE_TWEET_1 = 70;

	/// <summary>
	/// Each cursor target uses X, Y, W and H, with Y negative throughout. DRINK_2_W is a wider
	/// alternative width that shares the drink X, Y and H.
	/// </summary>
	public const float TUTORIAL_CURSOR_DRINK_X = 200f;
	public const float TUTORIAL_CURSOR_DRINK_Y = -602f;
	public const float TUTORIAL_CURSOR_DRINK_W = 109f;
	public const float TUTORIAL_CURSOR_DRINK_2_W = 423f;
	public const float TUTORIAL_CURSOR_DRINK_H = 109f;

	public const float TUTORIAL_CURSOR_TIME_X = 232f;
	public const float TUTORIAL_CURSOR_TIME_Y = -545f;
	public const float TUTORIAL_CURSOR_TIME_W = 221f;
	public const float TUTORIAL_CURSOR_TIME_H = 80f;

	public const float TUTORIAL_CURSOR_COLLECT_X = 68f;
	public const float TUTORIAL_CURSOR_COLLECT_Y = -105f;
	public const float TUTORIAL_CURSOR_COLLECT_W = 153f;
	public const float TUTORIAL_CURSOR_COLLECT_H = 80f;

	public const float TUTORIAL_CURSOR_EXP_X = 232f;
	public const float TUTORIAL_CURSOR_EXP_Y = -522f;
	public const float TUTORIAL_CURSOR_EXP_W = 221f;
	public const float TUTORIAL_CURSOR_EXP_H = 80f;

	public const float TUTORIAL_CURSOR_POINT_X = 85f;
	public const float TUTORIAL_CURSOR_POINT_Y = -539f;
	public const float TUTORIAL_CURSOR_POINT_W = 161f;
	public const float TUTORIAL_CURSOR_POINT_H = 80f;

	public const float TUTORIAL_CURSOR_BOOK_SHELF_X = 360f;
	public const float TUTORIAL_CURSOR_BOOK_SHELF_Y = -42f;
	public const float TUTORIAL_CURSOR_BOOK_SHELF_W = 109f;
	public const float TUTORIAL_CURSOR_BOOK_SHELF_H = 109f;

	public const float TUTORIAL_CURSOR_DIARY_X = 360f;
	public const float TUTORIAL_CURSOR_DIARY_Y = -72f;
	public const float TUTORIAL_CURSOR_DIARY_W = 109f;
	public const float TUTORIAL_CURSOR_DIARY_H = 109f;

	public const float TUTORIAL_CURSOR_DOCTOR_X = 280f;
	public const float TUTORIAL_CURSOR_DOCTOR_Y = -42f;
	public const float TUTORIAL_CURSOR_DOCTOR_W = 109f;
	public const float TUTORIAL_CURSOR_DOCTOR_H = 109f;

	public const float TUTORIAL_CURSOR_LABORATORY_X = 240f;
	public const float TUTORIAL_CURSOR_LABORATORY_Y = -72f;
	public const float TUTORIAL_CURSOR_LABORATORY_W = 109f;
	public const float TUTORIAL_CURSOR_LABORATORY_H = 109f;

	public const float TUTORIAL_CURSOR_KIT_SHOP_X = 336f;
	public const float TUTORIAL_CURSOR_KIT_SHOP_Y = -172f;
	public const float TUTORIAL_CURSOR_KIT_SHOP_W = 291f;
	public const float TUTORIAL_CURSOR_KIT_SHOP_H = 115f;

	public const float TUTORIAL_CURSOR_KIT_X = 130f;
	public const float TUTORIAL_CURSOR_KIT_Y = -306f;
	public const float TUTORIAL_CURSOR_KIT_W = 133f;
	public const float TUTORIAL_CURSOR_KIT_H = 153f;

	public const float TUTORIAL_CURSOR_ITEM_BOX_X = 441f;
	public const float TUTORIAL_CURSOR_ITEM_BOX_Y = -602f;
	public const float TUTORIAL_CURSOR_ITEM_BOX_W = 101f;
	public const float TUTORIAL_CURSOR_ITEM_BOX_H = 109f;

	/// <summary>
	/// The values are identical to the KIT rectangle above.
	/// </summary>
	public const float TUTORIAL_CURSOR_ITEM_X = 130f;
	public const float TUTORIAL_CURSOR_ITEM_Y = -306f;
	public const float TUTORIAL_CURSOR_ITEM_W = 133f;
	public const float TUTORIAL_CURSOR_ITEM_H = 153f;

	public const int TUTORIAL_DIARY_CAGE_ID = 0;
	public const int TUTORIAL_DIARY_OYAJI_POSITION = 1;

	public const int INTRO_TUTORIAL_DIARY_ID = 0;

	/// <summary>
	/// These negative ids stay distinct from the non-negative diary ids in this class: 0, 1, 43 and
	/// 44.
	/// </summary>
	public const int INTRO_TUTORIAL_DIARY_ID_1 = -1;

	public const int INTRO_TUTORIAL_DIARY_ID_2 = -2;

	public const int DIARY_TUTORIAL_DIARY_ID = 1;

	/// <summary>
	/// Diary ids 43 and 44 trigger the first and second diary tutorials respectively.
	/// </summary>
	public const int DIARY_TUTORIAL_1_TRIGGER_DIARY_ID = 43;

	public const int DIARY_TUTORIAL_2_TRIGGER_DIARY_ID = 44;

	public const int TREE_TUTORIAL_TRIGGER_QUEST_ID = 20;

	public const int ITEM_TUTORIAL_ITEM_ID = 2;
}
