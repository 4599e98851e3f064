/*
 * Adds a fixed amount to one named stat, whatever that stat's base value is.
 */
using System;

public class ConstantBuff : StatBuff
{
	public string statName;
	public float amount;

	public ConstantBuff(string statName, float amount, IBuffCondition bc) : base(bc)
	{
		if (statName == null)
			throw new System.ArgumentNullException();
		this.statName = statName;
		this.amount = amount;
	}

	public override float getIncreasement (string name, float baseValue, BuffHandler bh)
	{
		// Names must match exactly, so any other stat gets 0; with amount 5, the named stat gains
		// 5.
		return statName == name ? amount : 0.0f;
	}
}
