/*
 * Holds one pet's definition as read from the pet table: grade, localized texts, gold and diamond
 * price, required score, sprite and animator names, side flags and combat stats. Pets compare by
 * grade alone.
 */
using UnityEngine;

public class PetData : System.IComparable {

	public int petID;

	public int grade;
	public string petName;
	public string explainText;
	public string abilityText;

	public int goldCost;
	public int diamondCost;
	public int requireScore;

	public string imagePath;
	public string animatorName;

	public bool IsBoss;
	public bool IsIntruder;

	public int AttackPoint;
	public int Skill_ID;
	public int PetHP;

	public bool IsUsable;

	public PetData(int pet_id, int _grade, string _name, string _explain, string _ability, int _goldcost, int _diamondcost, int _requirescore, string _image, string _ani, bool _IsBoss, bool _IsIntruder, int _attackPoint, int _skill_ID, int _hp, bool _usable){
		petID = pet_id;
		grade = _grade;
		explainText = _explain;
		goldCost = _goldcost;
		diamondCost = _diamondcost;
		requireScore = _requirescore;
		imagePath = _image;
		animatorName = _ani;
		petName = _name;
		abilityText = _ability;
		IsBoss = _IsBoss;
		IsIntruder = _IsIntruder;
		AttackPoint = _attackPoint;
		Skill_ID = _skill_ID;
		PetHP = _hp;
		IsUsable = _usable;
	}

	/// <summary>
	/// Two PetData objects compare by grade, so the lower grade sorts first. Any other argument
	/// goes straight to int.CompareTo(object).
	/// </summary>
	public int CompareTo(object obj)   {
		PetData other = obj as PetData;
		if (other != null)
			return grade.CompareTo(other.grade);
		return grade.CompareTo(obj);
	}
}
