using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Soomla.Store;

// Fills in a tile of the open level from the solution, for one hint
public class Hints : MonoBehaviour {
	public static Sequence seq;

	public void refreshNumHints()
	{
		GetComponent<LevelLayout>().hintsTotal.text = StoreInventory.GetItemBalance("Hints").ToString();
	}

	// the selected tile if it is not right, else a random tile that is not right
	public void executeHint(TileContents current, List<TileContents> tiles, int[] values)
	{
		Pack pack = GM.instance.currentPack;
		int level = GM.instance.currentLevel;
		int[] progress = pack.getProgressValues(level);

		// the number each tile should hold
		int[] answer = new int[progress.Length];
		string[] sol = pack.solution[level];
		for (int n = 0; n < sol.Length; n++)
			answer[int.Parse(sol[n])] = n + 1;

		TileContents tile = null;
		if (current != null && progress[current.tileId] != answer[current.tileId]) {
			tile = current;
		}
		else {
			List<TileContents> wrong = new List<TileContents>();
			foreach (TileContents t in tiles) {
				if (pack.getTileType(level, t.tileId) == Pack.TileType.NORMAL && progress[t.tileId] != answer[t.tileId])
					wrong.Add(t);
			}
			if (wrong.Count == 0)
				return;
			tile = wrong[Random.Range(0, wrong.Count)];
		}

		// the number may stand elsewhere: the solution changes
		int number = answer[tile.tileId];
		foreach (TileContents t in tiles) {
			if (t != tile && progress[t.tileId] == number && pack.getTileType(level, t.tileId) == Pack.TileType.NORMAL) {
				t.textLabel.text = "";
				pack.setTile(t);
			}
		}

		tile.textLabel.text = number.ToString();
		pack.setTile(tile);
		tile.thisTile.enabled = false;

		StoreInventory.TakeItem("Hints", 1);
		PlayerPrefs.SetInt("Award Hints", PlayerPrefs.GetInt("Award Hints", 0) + 1);
		AchievementHandler ah = FindObjectOfType<AchievementHandler>();
		if (ah) ah.incrementAchievementValue(2);

		seq = DOTween.Sequence();
		seq.Append(tile.textLabel.transform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.15f).SetEase(Ease.OutBack));
		seq.Append(tile.textLabel.transform.DOScale(Vector3.one, 0.15f).SetEase(Ease.OutBack));
		seq.Play();

		// redraw; a hinted tile is locked, so let go of it
		LevelHandler handler = GetComponent<LevelHandler>();
		if (tile == current)
			handler.deselectTile();
		handler.setAllTileColours();
		handler.setAllLinks();
		handler.setCompleteness();
	}
}
