/*
 * Enum values naming the background music tracks and the shorter jingles.
 */
using UnityEngine;

public enum BgmJglId {
	BGM_MAIN,
	BGM_DARK,
	JGL_LEVELUP,
	JGL_BOOK,
	JGL_QUEST,
	JGL_CLEAR,
	JGL_UNLOCK,
}
