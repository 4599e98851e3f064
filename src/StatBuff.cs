/// <summary>
/// Base for buffs that report how much they add to a named stat.
/// </summary>
public abstract class StatBuff : Buff
{
	public StatBuff(IBuffCondition bc) : base(bc)
	{}

	public abstract float getIncreasement (string name, float baseValue, BuffHandler bh);
}
