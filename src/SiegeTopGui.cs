/*
 * Drives a 3D display for siege mode: each frame it finds the current SiegeMode, shows one health
 * indicator per cube and prism building, and feeds each side's base charge into shader parameters
 * and a percentage text. Health indicators are created lazily from a template renderer, with the
 * prism side mirrored across local x. Each charge bar uses two shader values, the current charge
 * set at once and a follow-up value that trails it after a delay. Materials reached through
 * Renderer.material are per-renderer instances, so OnDestroy destroys them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SiegeTopGui : Gui3d {
	public string healthParameterName = "_health";
	public string chargeParameterName = "_charge";
	public string chargeFollowupName = "_chargeFollow";
	public TextMesh cubeTimer;
	public TextMesh prismTimer;
	public Vector3 firstHealth = Vector3.right;
	public Vector3 healthDiff = Vector3.right;
	public Renderer buildingHealthIndicator;
	public Renderer cubeChargeIndicator;
	public Renderer prismChargeIndicator;
	public Vector3 cubeRotation;
	public Vector3 prismRotation;
	public float followupSpeed = 1.0f;
	public float followupDelay = 0.5f;

	private SiegeMode mode;
	private List<Renderer> cubeIndicators = new List<Renderer>();
	private List<Renderer> prismIndicators = new List<Renderer>();

	private float previousCubeCharge = -1.0f;
	private float cubeFollowupCharge;
	private float cubeFollowTime = float.PositiveInfinity;
	private float previousPrismCharge = -1.0f;
	private float prismFollowupCharge;
	private float prismFollowTime = float.PositiveInfinity;
	
	// Update is called once per frame
	public void Update () {
		// The mode is looked up each frame until one exists; any other game mode removes this
		// display.
		if (mode == null) {
			GameMode currentGameMode = Main.getInstance().getCurrentGameMode();
			if (currentGameMode == null) {
				return;
			}
			else if (currentGameMode is SiegeMode) {
				mode = (SiegeMode)currentGameMode;
			}
			else {
				Destroy(this.gameObject);
				return;
			}
		}
		var firstIndPos = firstHealth;
		var indPosDiff = healthDiff;
		this.setHeadIndications(mode.getCubeBuildings(), this.cubeIndicators, firstIndPos, indPosDiff, cubeRotation);
		// Negating x mirrors the prism indicators onto the other side of the display.
		firstIndPos.x = -firstIndPos.x;
		indPosDiff.x = -indPosDiff.x;
		this.setHeadIndications(mode.getPrismBuildings(), this.prismIndicators, firstIndPos, indPosDiff, prismRotation);

		MainBase cubeBase = mode.getCubeBase();
		MainBase prismBase = mode.getPrismBase();
		// Each side's state is passed by reference, so one method serves both bars.
		updateCharge(cubeChargeIndicator, cubeBase.getRelativeCharge(), ref previousCubeCharge, ref cubeFollowupCharge, ref cubeFollowTime);
		updateCharge(prismChargeIndicator, prismBase.getRelativeCharge(), ref previousPrismCharge, ref prismFollowupCharge, ref prismFollowTime);
		updateTimer(cubeTimer, cubeBase);
		updateTimer(prismTimer, prismBase);
	}
	
	public void OnDestroy() {
		foreach (var renderer in cubeIndicators) {
			destroyMaterial(renderer);
		}
		foreach (var renderer in prismIndicators) {
			destroyMaterial(renderer);
		}
		destroyMaterial(this.cubeChargeIndicator);
		destroyMaterial(this.prismChargeIndicator);
	}
	
	/// <summary>
	/// Formats whole minutes and seconds, each padded to two digits: 125.7 gives "02:05". Infinity
	/// and NaN are printed as they are.
	/// </summary>
	private static string timeToString(float time) {
		if (float.IsInfinity(time) || float.IsNaN(time)) {
			return time.ToString();
		}
		
		int minutes = (int)time / 60;
		int seconds = (int)time % 60;
		
		string minString = minutes.ToString();
		while (minString.Length < 2) {
			minString = "0" + minString;
		}
		
		string secondsString = seconds.ToString();
		while (secondsString.Length < 2) {
			secondsString = "0" + secondsString;
		}
		
		return minString + ":" + secondsString;
	}
	
	private void updateTimer(TextMesh textMesh, MainBase mainBase) {
		if (textMesh != null && mainBase != null) {
			// Flooring to one decimal before formatting keeps the text from rounding up, e.g.
			// 42.37 shows "42.3%".
			textMesh.text = (Mathf.Floor(mainBase.getChargeAsPercentage()*10.0f)/10.0f).ToString("0.0")+"%";
		}
	}
	
	/// <summary>
	/// A change in charge is written at once and restarts a followupDelay wait. Once the charge has
	/// held steady that long, the follow-up value moves toward it at followupSpeed per second. E.g.
	/// going from 0.2 to 0.5 at speed 1 takes 0.3 s after a 0.5 s wait, and then the timer returns
	/// to infinity.
	/// </summary>
	private void updateCharge(Renderer indicator, float currentCharge, ref float oldCharge, ref float followupCharge, ref float followupTime) {
		if (indicator != null && indicator.material != null) {
			if (oldCharge != currentCharge) {
				indicator.material.SetFloat(chargeParameterName, currentCharge);
				oldCharge = currentCharge;
				followupTime = Time.time + followupDelay;
			}
			else if (followupTime <= Time.time) {
				followupCharge = Mathf.MoveTowards(followupCharge, currentCharge, followupSpeed * Time.deltaTime);
				indicator.material.SetFloat(chargeFollowupName, followupCharge);
				if (followupCharge == currentCharge) {
					followupTime = float.PositiveInfinity;
				}
			}
			else if (float.IsPositiveInfinity(followupTime) && followupCharge != currentCharge) {
				followupTime = Time.time + followupDelay;
			}
		}
	}
	
	/// <summary>
	/// Accessing Renderer.material gives the renderer its own material instance, so destroying it
	/// frees only this display's copy.
	/// </summary>
	private void destroyMaterial(Renderer renderer) {
		if (renderer != null && renderer.material != null) {
			DestroyImmediate(renderer.material);
		}
	}
	
	private void setHeadIndications(IEnumerable<Building> buildings, List<Renderer> indicators, Vector3 firstPos, Vector3 posDiff, Vector3 localRotation) {
		// Null buildings count as zero health; the others give current health over max health.
		this.setHeadIndications(buildings.convertEnumerable(x => x == null ? 0 : x.getCurrentHealth()/x.getMaxHealth()), indicators, firstPos, posDiff, localRotation);
	}

	private void setHeadIndications(IEnumerable<float> healths, List<Renderer> indicators, Vector3 firstPos, Vector3 posDiff, Vector3 localRotation) {
		int buildingIndex = 0;
		foreach (var health in healths) {
			// Indicators are created once per index and kept; if fewer buildings arrive later, the
			// extra indicators keep their last value.
			while (indicators.Count <= buildingIndex) {
				indicators.Add(null);
			}
			if (indicators[buildingIndex] == null) {
				indicators[buildingIndex] = (Renderer)GameObject.Instantiate(this.buildingHealthIndicator);
				Transform transform = indicators[buildingIndex].transform;
				transform.parent = this.transform;
				transform.localPosition = firstPos + (posDiff*buildingIndex);
				transform.localEulerAngles = localRotation;
			}
			setShaderFloat(indicators[buildingIndex], this.healthParameterName, health);
			++buildingIndex;
		}
	}

	private void setShaderFloat(Renderer rendererToSet, string parameterName, float value) {
		if (rendererToSet != null && rendererToSet.material != null) {
			rendererToSet.material.SetFloat(parameterName, value);
		}
	}
}
