/*
 * Drives the quest list screen from a fixed save and checks row order and spacing, tab switching,
 * scroll limits and bar size, the touch lock on rows while the list moves, and the detail dialog's
 * contents and closing. Every test first calls Start, which must reach the MAIN state before any
 * row is read or tapped. Rows and Drag then read and move the single scroller that Start's scene
 * builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class QuestTests
{
	// not cleared: 1,3,4,5,7,8,9,10,11; cleared: 0,6; quest 2 in state 2
	const string STATES = "1,0,2,0,0,0,1,0,0,0,0,0";
	static readonly string[] NOT_CLEARED = { "オヤジ集め1", "オヤジ集め3", "オヤジ集め4", "オヤジ集め5", "さがせ5", "さがせ6", "ずかん好き", "お買い物", "コンプリート" };

	static QuestScene Start()
	{
		QuestScene scene = new QuestScene();
		// Only the quest states are set; every other save field is zero, empty or NEW.
		Game.StartWithFiles(scene, "<GameData userId=\"u\" point=\"0\" cageId=\"0\" floorId=\"0\" treeId=\"0\" questStates=\"" + STATES + "\" guideBookMenuStates=\"NEW\"/>");
		Assert.True(Game.Until(() => Game.State(scene) == "MAIN"));
		return scene;
	}

	static string Text(Component c, string child) => c.transform.Find(child).GetComponent<TextMesh>().text;

	// row titles, each row 128 below the last after a 5 top margin
	static string[] Rows(SmoothScrollObject scroller)
	{
		List<string> titles = new List<string>();
		foreach (Transform row in scroller.target) {
			// Rows are read in child order, so this also checks order; the third row, for example,
			// must sit 5 + 256 = 261 below the target.
			Assert.Equal(-(5 + 128 * titles.Count), row.position.y - scroller.target.position.y);
			titles.Add(Text(row, "Title"));
		}
		return titles.ToArray();
	}

	static void Drag(float dy)
	{
		Host.TouchDown(Host.Find("QuestScroller(Clone)"));
		Host.Step();
		Host.TouchMove(dy);
		Host.Step();
		Host.TouchUp();
		Host.Step();
	}

	[Fact]
	public void TabsListQuestsByStateAndRowOpensDialog()
	{
		QuestScene scene = Start();
		SmoothScrollObject scroller = Game.Find<SmoothScrollObject>();
		Assert.Equal(NOT_CLEARED, Rows(scroller));
		Game.Tap("クリア済み");
		Assert.Equal(new[] { "はじめの一歩", "さがせ4" }, Rows(scroller));

		Game.Tap("さがせ4");
		Assert.True(Game.Until(() => Game.State(scene) == "SHOW_DIALOG"));
		QuestDialog dialog = Game.Find<QuestDialog>();
		Assert.Equal(15, dialog.gameObject.layer);
		Assert.Equal(new[] { "さがせ4", "オヤジNo.4を見つけよう\n(ずかん0)", "100pt" }, new[] { Text(dialog, "Title"), Text(dialog, "Descriptions"), Text(dialog, "Reward") });
		// A cleared quest's dialog shows its stamp.
		Assert.True(dialog.stamp.gameObject.activeSelf);
		Game.Tap("CloseButton(Clone)");
		Assert.True(Game.Until(() => Game.State(scene) == "MAIN" && Game.Find<QuestDialog>() == null));
	}

	[Fact]
	public void ScrollStaysWithinLimitsAndShortListHasNoBarNorDrag()
	{
		Start();
		SmoothScrollObject scroller = Game.Find<SmoothScrollObject>();
		// Nine rows of 128 minus the 476 view: 1152 - 476 = 676.
		Assert.Equal(9 * 128 - 476, scroller.maxLimitY);
		// Bar height is 454 scaled by the visible share: 454 * 476 / 1152 ≈ 187.6, checked to 3
		// decimals.
		Assert.Equal(454f * 476f / (scroller.maxLimitY + 476f), Game.Find<ScrollBar>().height, 3);
		Drag(-300);
		// Row colliders come back on only once the scroll settles, so this waits out the motion
		// before reading the clamped position.
		Assert.True(Game.Until(() => Game.Find<QuestButton>().collider.enabled));
		Assert.Equal(0f, scroller.target.localPosition.y);
		Drag(3000);
		Assert.True(Game.Until(() => Game.Find<QuestButton>().collider.enabled));
		Assert.Equal(scroller.maxLimitY, scroller.target.localPosition.y);

		Game.Tap("クリア済み");
		// Switching tab resets the scroll; two rows (256) fit in 476, so no bar is made and the
		// scroller's collider is off.
		Assert.Equal(0f, scroller.target.localPosition.y);
		Assert.Null(Game.Find<ScrollBar>());
		Assert.False(scroller.collider.enabled);
	}

	[Fact]
	public void RowsIgnoreTouchesUntilScrollSettles()
	{
		QuestScene scene = Start();
		Host.TouchDown(Host.Find("QuestScroller(Clone)"));
		Host.Step();
		Host.TouchMove(40);
		Host.Step();
		Assert.False(Game.Find<QuestButton>().collider.enabled);
		Host.TouchUp();
		Host.Step();
		Game.Tap("オヤジ集め3");
		// Two frames after release the list is still settling, so this tap is dropped.
		Game.Frames(2);
		Assert.Null(Game.Find<QuestDialog>());
		Assert.True(Game.Until(() => Game.Find<QuestButton>().collider.enabled));
		Game.Tap("オヤジ集め3");
		Assert.True(Game.Until(() => Game.State(scene) == "SHOW_DIALOG"));
	}

	[Fact]
	public void DialogOnMaskLayerTakesTouchesOnlyWithScissorFlag()
	{
		QuestScene scene = Start();
		Game.Tap("オヤジ集め1");
		Assert.True(Game.Until(() => Game.State(scene) == "SHOW_DIALOG"));
		Assert.False(Game.Find<QuestDialog>().stamp.gameObject.activeSelf);
		// With the flag off the close tap is ignored and the state stays SHOW_DIALOG; setting it
		// back lets the same tap close.
		Game.Find<InputManager>().SetSissorDialogFlg(false);
		Game.Tap("CloseButton(Clone)");
		Game.Frames(10);
		Assert.Equal("SHOW_DIALOG", Game.State(scene));
		Game.Find<InputManager>().SetSissorDialogFlg(true);
		Game.Tap("CloseButton(Clone)");
		Assert.True(Game.Until(() => Game.State(scene) == "MAIN" && Game.Find<QuestDialog>() == null));
	}
}
