/*
 * Holds the pet's sid and name, the food and toy target dictionaries, and a golden-purchase flag.
 */
using System.Collections.Generic;

public class PetMaterialData {
	public Dictionary<int, int> food;
	public Dictionary<int, int> toys;
	public int sid;
	public string name;
	public bool isMainGoldenBuy;
	
	public PetMaterialData() {
		food = new Dictionary<int, int>();
		toys = new Dictionary<int, int>();
		sid = new int();
		name = string.Empty;
		isMainGoldenBuy = false;
	}
}
