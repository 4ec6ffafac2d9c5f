/*
 * Loads the laboratory's levels from the game JSON and turns each one into a shuffled queue of
 * chemicals. ChemicalLaboratoryData parses every level when it is constructed and exposes the one
 * selected by the saved currentLvl. ChemicalLaboratorySave holds that level index and the number
 * of chemicals already placed in it.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;


public class Level
{
	public Chemical[] chemicalsToComplete;
	public string[] chemicalsRequire;
	public List<Chemical> uniqueChemicals;

	public Level(Dictionary<Chemical, string> chemicalsForLevel, string[] chemicalsRequire)
	{
		this.chemicalsToComplete = GenerateChemicalQueue(chemicalsForLevel);
		this.chemicalsRequire = chemicalsRequire;
	}

	/// <summary>
	/// Each chemical is added as many times as its count string says, then the entries are drawn
	/// out at random. For counts A:"2" and B:"1" the queue holds three entries, A twice and B once,
	/// while uniqueChemicals keeps one entry per key.
	/// </summary>
	private Chemical[] GenerateChemicalQueue(Dictionary<Chemical, string> chemicalsForLevel)
	{		
		List<Chemical> foultChemicalStack = new List<Chemical>();
		uniqueChemicals = new List<Chemical>();
		foreach(var chemical in chemicalsForLevel.Keys)
		{
			for(int i = 0; i < int.Parse(chemicalsForLevel[chemical]); i++)
			{
				foultChemicalStack.Add(chemical);
			}
			uniqueChemicals.Add(chemical);
		}


		Chemical[] foult = new Chemical[foultChemicalStack.Count];
				    // The fixed seed gives the same shuffle on every run; Unity's generator is
				    // reseeded from System.Random afterwards so that later random calls do not
				    // repeat.
				    UnityEngine.Random.InitState(100200302);
		
		int r;
		for (int i = 0; i < foult.Length; i++)
		{
			r = UnityEngine.Random.Range(0, foultChemicalStack.Count-1);
			foult[i] = foultChemicalStack[r];
			foultChemicalStack.RemoveAt(r);
		}

		System.Random r1 = new System.Random();
		UnityEngine.Random.InitState(r1.Next(0, 10000000));

		return foult;
	}

}
public class ChemicalLaboratoryData
{
	public ChemicalLaboratorySave laboratorySave;
	public Level[] levels;
	public ChemicalLaboratoryData()
	{
		ParseJson();
		laboratorySave = EventsManager.Instance.ChemicalLaboratorySave;
	}

	public Level Level{get{return levels[laboratorySave.currentLvl];}}

	private void ParseJson()
	{
		var data = GameData.instance.jsonData["storage"]["3583"]["window"];
		
		levels = new Level[data.Keys.Count];

		for (int i = 0; i < levels.Length; i++)
		{
			var mapForCraft = new Dictionary<Chemical, string>();
			// material, percent and count are parallel arrays read with the same index j.
			for (int j = 0; j < data[i]["needForCraft"]["material"].Count; j++)
			{
				mapForCraft.Add(new Chemical{ sid = data[i]["needForCraft"]["material"][j].ToString(), persent = int.Parse(data[i]["needForCraft"]["percent"][j].ToString()) }, data[i]["needForCraft"]["count"][j].ToString());
			}

			var require = new string[data[i]["require"].Count];
			int index = 0;
			foreach(string key in data[i]["require"].Keys)
			{
				require[index] = key;
				index++;
			}
			levels[i] = new Level(mapForCraft, require);			
		}
	}
}
public class ChemicalLaboratorySave
{
	public int currentLvl;
	/// <summary>
	/// Number of queue entries already completed; the reward fill sums the persent of that many
	/// leading entries.
	/// </summary>
	public int currentChemical;
}
