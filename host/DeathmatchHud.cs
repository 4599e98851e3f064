using UnityEngine;

/// <summary>
/// The HUD of a Deathmatch level under the player camera (camera-local; 10 ahead the view is about 20.5 x 11.5): the
/// local player's health bottom left, the weapon and utility gauges beside it, goal, leader's and own score top right.
/// </summary>
public static class DeathmatchHud
{
	/// <summary>
	/// Builds the HUD under the camera.
	/// </summary>
	public static void build(GameObject a_camera)
	{
		GameObject hud = Prefabs.child(a_camera, "Hud", new Vector3(0, 0, 9.9f));
		GameObject health = Prefabs.child(hud, "PlayerHealthBar", new Vector3(-9.5f, -5.2f, 0));
		NumberBar bar = health.AddComponent<NumberBar>();
		bar.bar = Prefabs.quad(health, "Bar", new Vector3(1.5f, 0, 0), new Vector3(3, 0.3f, 1)).transform;
		Scenes.set(bar, "showMax", true);
		Scenes.set(bar, "valueText", Prefabs.text(health, "Value", new Vector3(3.2f, 0, 0), "", 0.05f, TextAnchor.MiddleLeft));
		health.AddComponent<PlayerHealthBar>();

		for (int i = 0; i < 2; i++)
		{
			GameObject g = Prefabs.child(hud, i == 0 ? "LeftWeaponGUI" : "RightWeaponGUI", new Vector3(-4.5f + 1.6f * i, -5, 0));
			WeaponGUI gui = g.AddComponent<WeaponGUI>();
			gui.leftWeapon = i == 0;
			gui.weaponRenderers = new Renderer[] { Prefabs.quad(g, "Weapon", Vector3.zero, new Vector3(1.4f, 0.7f, 1)) };
			gui.ammoRenderers = new Renderer[] { Prefabs.quad(g, "Ammo", new Vector3(0, -0.5f, 0), new Vector3(1.4f, 0.2f, 1)) };
		}
		GameObject u = Prefabs.child(hud, "UtilityGUI", new Vector3(-1.3f, -5, 0));
		UtilityGUI utility = u.AddComponent<UtilityGUI>();
		utility.utilityRenderers = new Renderer[] { Prefabs.quad(u, "Utility", Vector3.zero, new Vector3(1.4f, 0.7f, 1)) };
		utility.ammoRenderers = new Renderer[] { Prefabs.quad(u, "Ammo", new Vector3(0, -0.5f, 0), new Vector3(1.4f, 0.2f, 1)) };

		score<DeathmatchGoalScore>(hud, "Goal", "Goal", 0);
		score<DeathmatchLeaderScore>(hud, "Leader", "Leader", 1);
		score<DeathmatchGetLocalScore>(hud, "Local", "You/2nd", 2); // the runner-up's score while the local player leads
		Prefabs.setLayer(hud, LayerMask.NameToLayer("UI"));
	}

	// a label with its number; the score component sits on the number's TextMesh (off Deathmatch it hides the group)
	static void score<T>(GameObject a_hud, string a_name, string a_label, int a_row) where T : Component
	{
		GameObject g = Prefabs.child(a_hud, a_name + "Score", new Vector3(7.5f, 5.3f - 0.6f * a_row, 0));
		Prefabs.text(g, "Label", Vector3.zero, a_label, 0.05f, TextAnchor.MiddleLeft);
		Prefabs.text(g, "Number", new Vector3(2, 0, 0), "", 0.05f, TextAnchor.MiddleLeft).gameObject.AddComponent<T>();
	}
}
