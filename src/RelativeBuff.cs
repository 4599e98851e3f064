/// <summary>
/// Adds a share of one named stat's base value; with factor 0.2 and base 50 it adds 10, and other
/// stats get 0.
/// </summary>
public class RelativeBuff : StatBuff
{
	public string statName;
	public float factor;
	public RelativeBuff (string name, float factor, IBuffCondition bc = null) : base(bc)
	{
		this.statName = name;
		this.factor = factor;
	}

	public override float getIncreasement(string name, float baseValue, BuffHandler bh)
	{
		return name == statName ? baseValue * factor : 0.0f;
	}
}
