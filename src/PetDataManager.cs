/*
 * Loads the pet table from a JSON resource when the component wakes and builds one PetData per
 * top-level entry, using the current language's name and text columns. The list is sorted so
 * intruder pets come before all others, each group in ascending grade. Lookups work by pet ID or
 * by position in that sorted order. Two queries check ownership against the player's saved data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public class PetDataManager : Singleton<PetDataManager> {

	List<PetData> database = new List<PetData> ();

	JSONObject jsonData;
	public bool IsDataInited = false;

	public int Count {
		get { return database.Count; }
	}

	void Awake()
	{
		Reload();
	}

	public void Reload()
	{
		string file = "GameData/petData";
		TextAsset dataAsset = Resources.Load<TextAsset> (file);

		jsonData = JSONObject.Parse (dataAsset.text);

		// Clearing before the rebuild means a second Reload replaces the entries instead of
		// appending duplicates.
		database.Clear();
		ConstructItemDatabase();
	}

	public void ConstructItemDatabase()
	{
		foreach (KeyValuePair<string, JSONValue> kv in jsonData) {
			JSONObject encodedPet = kv.Value.Obj;
			int _id = (int)encodedPet.GetNumber ("PET_ID");
			int _grade = (int)encodedPet.GetNumber ("GRADE");
			string lang_abbrev = GameData.GetLanguageAbbreviation ();
			string name_ = encodedPet.GetString("NAME_" + lang_abbrev);
			string explain_ = encodedPet.GetString ("EXPLAIN_" + lang_abbrev).Replace("\\n", "\n");
			string ability_ = encodedPet.GetString ("EXPLAIN_ABILITY_" + lang_abbrev).Replace("\\n", "\n");
			int goldCost_ = (int)encodedPet.GetNumber ("GOLD_COST");
			int diamondCost_ = (int)encodedPet.GetNumber ("DIAMOND_COST");
			int requireScore_ = (int)encodedPet.GetNumber ("REQUIRE_SCORE");
			string image_ = encodedPet.GetString ("IMAGE_NAME");
			string anim = encodedPet.GetString ("ANIMATOR");
			bool isIntruder = encodedPet.GetBoolean ("IS_INTRUDER");
			int ap = (int)encodedPet.GetNumber ("ATTACK_POINT");
			int skillId = (int)encodedPet.GetNumber ("SKILL_ID");
			int hp = (int)encodedPet.GetNumber ("HP");
			bool usable = encodedPet.GetBoolean ("IS_USABLE");

			// IsBoss is always false here, because no column feeds it.
			database.Add (new PetData (_id,_grade, name_, explain_, ability_, goldCost_, diamondCost_, requireScore_, image_, anim, false, isIntruder, ap, skillId, hp, usable));
		}

		PetGradeComparer comparer = new PetGradeComparer();
		database.Sort (comparer);
		IsDataInited = true;
	}


	public PetData GetPetData(int id){
		for (int i = 0; i < database.Count; i++) {
			if (database [i].petID == id) {
				return database [i];
			}
		}

		return null;
	}

	/// <summary>
	/// The index is a position in the sorted list, and an index at or past Count gives null.
	/// </summary>
	public PetData GetPetDataIndex(int index){
		if (index >= database.Count) {
			return null;
		}

		return database [index];
	}

	public int GetPurchasedPetCount()
	{
		int count = 0;

		for (int i = 0; i < database.Count; i++) {
			// Ownership is looked up by petID - 1, so pet IDs act as 1-based indexes into the
			// player's owned flags. Intruder pets count only when IsBuilt(6) also holds.
			if (GameParameter.Instance.playerData.IsOwnPet ((database [i].petID - 1))) {
				if (!database [i].IsIntruder) {
					count++;
				} else {
					if (database [i].IsIntruder && GameParameter.Instance.playerData.IsBuilt (6))
						count++;
				}
			}
		}

		return count;
	}

	public bool IsGetAllMonsterPets()
	{
		var isAllGet = true;

		for (int i = 0; i < Count; i++) {
			var pet = GetPetDataIndex (i);
			// Skips unusable pets, intruders and pet ID 39. The result is true only when every
			// remaining pet is owned, and it is also true for an empty table.
			if (!(!pet.IsUsable || pet.IsIntruder || pet.petID == 39)) {
				if (!GameParameter.Instance.playerData.IsOwnPet ((pet.petID - 1))) {
					isAllGet = false;
					break;
				} 	
			} 
		}

		return isAllGet;
	}

	public class PetGradeComparer : IComparer<PetData>
	{
		public PetGradeComparer()
		{
		}

		public int Compare(PetData x, PetData y)
		{

			// Intruders sort before non-intruders, and within one side the lower grade comes
			// first. For example, an intruder of grade 3 precedes a monster of grade 1, which in
			// turn precedes a monster of grade 2.
			if (!x.IsIntruder && !y.IsIntruder) {
				if (x.grade > y.grade)
					return 1;
				else if (x.grade < y.grade)
					return -1;
				else
					return 0;
			} else if (!x.IsIntruder && y.IsIntruder) {
				return 1;
			} else if (x.IsIntruder && !y.IsIntruder) {
				return -1;
			} else {
				if (x.grade > y.grade)
					return 1;
				else if (x.grade < y.grade)
					return -1;
				else
					return 0;
			}
		}

	}
}
