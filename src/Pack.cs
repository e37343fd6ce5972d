using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

// One pack of levels from packs.txt, with the player's progress and completions
public class Pack {
	public int id;
	public string title, description, buyCode;
	public int numLevels, averageDifficulty, colourId;
	public bool isTimed;
	// solution[level][n-1] = tile index of number n
	public string[][] solution;
	public ButtonContents buttonContent;

	public enum TileType {NORMAL, QUESTION, LOCKED, BLANK}

	int[] sizes;			// side of each level's square grid
	int[][] givens;			// per level and tile: the given number, 0 if none
	TileType[][] types;
	int[][] progress;		// per level and tile: the number stored, 0 empty
	bool[] completed;

	// header: pack|title|description|buyCode|averageDifficulty|colourId|timed
	// levels: size|solution|givens
	public Pack(int packId, string header, List<string> levels)
	{
		string[] h = header.Split('|');
		id = packId;
		title = h[1];
		description = h[2];
		buyCode = h[3];
		averageDifficulty = int.Parse(h[4]);
		colourId = int.Parse(h[5]);
		isTimed = h[6] == "1";

		numLevels = levels.Count;
		sizes = new int[numLevels];
		solution = new string[numLevels][];
		givens = new int[numLevels][];
		types = new TileType[numLevels][];
		for (int l = 0; l < numLevels; l++) {
			string[] parts = levels[l].Split('|');
			int size = int.Parse(parts[0]);
			sizes[l] = size;
			solution[l] = parts[1].Split(',');
			givens[l] = new int[size * size];
			types[l] = new TileType[size * size];
			for (int i = 0; i < size * size; i++)
				types[l][i] = TileType.BLANK;
			foreach (string s in solution[l])
				types[l][int.Parse(s)] = TileType.NORMAL;
			foreach (string g in parts[2].Split(',')) {
				int n = int.Parse(g);
				int tile = int.Parse(solution[l][n - 1]);
				givens[l][tile] = n;
				types[l][tile] = TileType.QUESTION;
			}
		}
		loadPrefs();
	}

	// (re)reads the saves; a level that does not fit the data keeps its givens
	public void loadPrefs()
	{
		clearProgress();

		string[] levels = PlayerPrefs.GetString(title + " progress", "").Split('^');
		if (levels.Length == numLevels) {
			for (int l = 0; l < numLevels; l++) {
				string[] cells = levels[l].Split(',');
				if (cells.Length != progress[l].Length)
					continue;
				for (int i = 0; i < cells.Length; i++) {
					int n = 0;
					int.TryParse(cells[i], out n);
					if (givens[l][i] == 0)
						progress[l][i] = n;
				}
			}
		}

		string[] done = PlayerPrefs.GetString(title + " completed", "").Split('^');
		if (done.Length == numLevels + 1 && done[0] == "completed") {
			for (int l = 0; l < numLevels; l++)
				completed[l] = done[l + 1] == "1";
		}
	}

	// back to the givens, no level completed
	void clearProgress()
	{
		progress = new int[numLevels][];
		completed = new bool[numLevels];
		for (int l = 0; l < numLevels; l++)
			progress[l] = (int[])givens[l].Clone();
	}

	public int getCurrentWidth()
	{
		return sizes[GM.instance.currentLevel];
	}

	public int getCurrentHeight()
	{
		return sizes[GM.instance.currentLevel];
	}

	public int getMaxValue(int level)
	{
		return solution[level].Length;
	}

	public TileType getTileType(int level, int i)
	{
		return types[level][i];
	}

	public int[] getProgressValues(int level)
	{
		return (int[])progress[level].Clone();
	}

	// "n,n,,n": one entry per tile
	public void setProgressValues(int level, string values)
	{
		string[] cells = values.Split(',');
		for (int i = 0; i < cells.Length && i < progress[level].Length; i++) {
			int n = 0;
			int.TryParse(cells[i], out n);
			if (givens[level][i] == 0)
				progress[level][i] = n;
		}
		saveProgress();
	}

	public int getTile(TileContents tile)
	{
		return progress[tile.levelId][tile.tileId];
	}

	// stores the number on the tile's label; a given keeps its number
	public void setTile(TileContents tile)
	{
		int given = givens[tile.levelId][tile.tileId];
		if (given != 0) {
			tile.textLabel.text = given.ToString();
			return;
		}
		int n = 0;
		int.TryParse(tile.textLabel.text, out n);
		progress[tile.levelId][tile.tileId] = n;
		saveProgress();
	}

	public bool isLevelCompleted(int level)
	{
		return completed[level];
	}

	public void setLevelCompleted(int level, bool complete)
	{
		if (completed[level] == complete)
			return;
		completed[level] = complete;
		saveCompleted();
	}

	public int getNumLevelsCompleted()
	{
		int count = 0;
		foreach (bool c in completed)
			if (c) count++;
		return count;
	}

	public bool isPackComplete()
	{
		return numLevels > 0 && getNumLevelsCompleted() == numLevels;
	}

	// numbers the player placed, givens left out
	public int numbersEntered()
	{
		int count = 0;
		for (int l = 0; l < numLevels; l++)
			for (int i = 0; i < progress[l].Length; i++)
				if (progress[l][i] != 0 && givens[l][i] == 0) count++;
		return count;
	}

	// saves from before release 2 were wrong for this pack: start it again
	public void fixCarrickBendLevel18()
	{
		GM.print("Clearing saves of " + title);
		clearProgress();
		saveProgress();
		saveCompleted();
	}

	void saveProgress()
	{
		string[] levels = new string[numLevels];
		for (int l = 0; l < numLevels; l++) {
			string[] cells = new string[progress[l].Length];
			for (int i = 0; i < cells.Length; i++)
				cells[i] = progress[l][i] == 0 ? "" : progress[l][i].ToString();
			levels[l] = string.Join(",", cells);
		}
		save(title + " progress", string.Join("^", levels));
	}

	void saveCompleted()
	{
		string s = "completed";
		foreach (bool c in completed)
			s += c ? "^1" : "^0";
		save(title + " completed", s);
	}

	// every change goes to the cloud as well
	static void save(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		NPBinding.CloudServices.SetString(key, value);
	}
}
