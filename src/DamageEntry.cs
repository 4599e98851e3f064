/*
 * Holds one damage record, pairing a damageable target with an amount and a lethal flag, and
 * formats it as readable text.
 */
using UnityEngine;

public struct DamageEntry {
	public DamageableEntity target;
	public float damage;
	public bool lethal;
	
	public DamageEntry(DamageableEntity a_target, float a_damage, bool a_lethal) {
		target = a_target;
		damage = a_damage;
		lethal = a_lethal;
	}
	
	public override string ToString() {
		// The two branches differ only in their wording, and target must be non-null because its
		// ToString is called.
		if(lethal)
			return string.Format("{0} lethal damage to {1}", damage, target.ToString());
		return string.Format("{0} non-lethal damage to {1}", damage, target.ToString());
	}
}
