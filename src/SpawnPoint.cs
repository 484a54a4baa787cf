using UnityEngine;

#if UNITY_EDITOR
[ExecuteInEditMode]// watch out!
#endif

public class SpawnPoint : ClickableObject {
	
	public HeroController.Direction direction = HeroController.Direction.Left;
	
	protected override void Awake () {
		base.Awake();
		
		type = ClickableType.spawnPoint;
	}
	
	protected override void Start() {
		base.Start();
	}
	
	
	public override bool Select(){
		if(this.enabled){
			DoComment();
		}
		return false;
	}


	public override void DoAction(){
		
		string actionID = comments.GetAction(name, "none");
		ExecuteCommands(actionID);

		GameObject heroObj = GameObject.Find("hero");
		if(heroObj != null){

			HeroController hero = heroObj.GetComponent<HeroController>();
			hero.Interact(ClickableWalkTo.InteractionType.NONE, 
					direction);
		}
	}
	
	private void OnDrawGizmos() {
		Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
		// Draws the cube in middle of hotspot at height of 5
		Gizmos.DrawCube(new Vector3(transform.position.x, transform.position.y, 5.0f), 
			new Vector3(7.4f, 22.4f, 0.1f));
	}
	
}
