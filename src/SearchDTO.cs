/*
 * Plain data carriers with no logic. The lists and dictionaries initialized here start empty.
 * NeedToTakeGalaxies, AllGalaxySids and Stars start null until assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class Reward
{
	public int points;
	public Dictionary<string, int> RewardDictionary = new Dictionary<string, int>();
}

public class SearchDTO
{
	public int Points;
	public int Time;
	public List<string> NeedToTakeGalaxies;
	public List<string> AllGalaxySids;
	public Dictionary<string, int> Stars;
	public int StarsPoints;
	public List<string> BoostsSids = new List<string>();
	public List<int> BoostsPrices = new List<int>();
	public List<Reward> Rewards = new List<Reward>();
	public int AllPointsPerGame;
	public int AllPoints;
	public int MaxPoints;
	public Dictionary<int, int> GamePrice = new Dictionary<int, int>();
}
