/*
 * Serializable record of one placed unit, holding its identifiers, x/z position, rotation, level,
 * upgrade, crafted count, formula IDs and capacity. The empty constructor lets deserializers
 * create it and fill properties.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class UnitData {
    public string sid { get; set; }
    public int id { get; set; }
    public int x { get; set; }
    public int z { get; set; }
    public int rotation { get; set; }
    public int level { get; set; }
    public int upgrade { get; set; }
    public int crafted { get; set; }
    public List<string> formulaId { get; set; }
    public int capacity { get; set; }

	public UnitData () {}
	
	public UnitData (string sid, int id, int x, int z, int rotation, int level, int upgrade, int crafted, List<string> formulaId, int capacity) {
		this.sid = sid;
		this.id = id;
		this.x = x;
		this.z = z;
		this.rotation = rotation;
		this.level = level;
		this.upgrade = upgrade;
		this.crafted = crafted;
        // Copies the caller's list so that later changes to it do not affect this record. A null
        // list throws here.
        this.formulaId = new List<string>(formulaId);
        this.capacity = capacity;
    }
}
