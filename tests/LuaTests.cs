/*
 * Runs a Lua chunk in the shared LuaVM and reads its globals back, checking that the Vector2 and
 * Buff tables reach Lua and return the C# objects.
 */
using UnityEngine;
using Xunit;

public class LuaTests : GameTest
{
	[Fact]
	public void luaReachesTheRegisteredTables()
	{
		LuaVM vm = LuaVM.getInstance();
		vm.doString("v = Vector2.Add(Vector2.New(1, 2), Vector2.one()) b = Buff.newConstantBuff('jumpStrength', 3, Buff.newBuffTimer(2))");
		Assert.Equal(new Vector2(2, 3), (Vector2)vm.getNamespaceObject("v"));
		ConstantBuff buff = Assert.IsType<ConstantBuff>(vm.getNamespaceObject("b"));
		Assert.Equal(3f, buff.getIncreasement("jumpStrength", 10f, null));
	}
}
