using UnityEngine;

public class SpectateCamera : GameCamera
{
	//for test purposes
	
	float m_mouseX, m_mouseY;
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 temp = transform.position;
		if(Input.GetKey(KeyCode.W))
			temp.y+=0.1f;
		if(Input.GetKey(KeyCode.A))
			temp.x+=0.1f;
		if(Input.GetKey(KeyCode.S))
			temp.y-=0.1f;
		if(Input.GetKey(KeyCode.D))
			temp.x-=0.1f;
		
		transform.position=temp;
	}
}
