/*
 * Moves a UFO through seven waypoints generated at start, and reports it as missed once it reaches
 * the last one. Clicking it counts a hit, until the shared shot count reaches its maximum. All
 * enemies remove themselves once the shared score reaches the level target.
 */
using UnityEngine;
using System;

public class UFOEnemyMove : MonoBehaviour {
	//UFO特定的位置
	public Vector3[] UFOposition;
	//移动的目标位置
	private Vector3 towardPostion;
	//UFO的移动速度
	public float UFOspeed;
	//子弹
	public GameObject bullent;
	//粒子特效
	public GameObject particle;


	// Use this for initialization
	void Start () {
        System.Random random = new System.Random();
        // Random.Next's upper bound is exclusive, so x is in [-14, 13]; height drops from 6 to 0
        // as z goes from 20 to -10.
        UFOposition = new Vector3[] {
            new Vector3(random.Next(-14,14),6,20),
            new Vector3(random.Next(-14,14),6,15),
            new Vector3(random.Next(-14,14),4,10),
            new Vector3(random.Next(-14,14),4,5),
            new Vector3(random.Next(-14,14),2,0),
            new Vector3(random.Next(-14,14),2,-5),
            new Vector3(random.Next(-14,14),0,-10)};

		transform.localScale = Vector3.one * 0.1f;
		// Starting exactly on the first waypoint lets the first Update pick waypoint 1 as the
		// target.
		transform.localPosition = UFOposition [0];

	}

	void Update () {
		//判断是否超标
        if (UFOGameData.score >= UFOGameData.levelScore)
        {
			Destroy(this.gameObject);
		}

		for (int i = 0;i<UFOposition.Length;i++) {
			// Unity's Vector3 equality is approximate, and MoveTowards lands exactly on the target
			// once within one step, so arrival is detected. MissUFO runs on any frame the UFO sits
			// on the last waypoint.
			if(transform.localPosition == UFOposition[i]){
                
				if(i<UFOposition.Length-1)
                {
					towardPostion = UFOposition[i+1];
				}
				else
				{
					
					UFOGameManage.MissUFO(this.gameObject);
				}
			
				break;
			}
		}

		// E.g. speed 4 at 60 fps moves about 0.067 units per frame.
		transform.localPosition = Vector3.MoveTowards (transform.localPosition, towardPostion, Time.deltaTime * UFOspeed);

	}
    
	//即时粒子效果
	void OnMouseDown()
	{
		if (UFOGameData.b_count >= UFOGameData.maxb_count) {
			return;
		}
		InstantParticl ();
	}
    
    public void InstantParticl()
    {

            transform.parent.parent.GetComponent<AudioSource>().Play();
            transform.parent.parent.FindChild("Player/launcher_head").LookAt(transform);

            Debug.Log("命中");
            UFOGameManage.ScoreCount();
            UFOGameData.b_count++;

            // Destroy is deferred to the end of the frame, so the position read below is still
            // valid.
            Destroy(this.gameObject);

            GameObject effect = (GameObject)GameObject.Instantiate(particle);
            effect.transform.position = transform.position;

	}

	/// <summary>
	/// Disabling the UFO, e.g. through its parent, destroys it.
	/// </summary>
	void OnDisable()
	{
		Destroy (this.gameObject);
	}
}
