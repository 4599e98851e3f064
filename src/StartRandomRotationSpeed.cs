/*
 * Gives the required Rigidbody a random starting spin whose speed is no more than maxSpeed.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class StartRandomRotationSpeed : MonoBehaviour
{	
	public float maxSpeed;

	public void Start()
	{
		rigidbody.angularVelocity = UnityEngine.Random.insideUnitSphere * maxSpeed;
	}
}
