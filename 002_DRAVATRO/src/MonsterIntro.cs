using UnityEngine;

public class MonsterIntro : MonsterState {

	public override void OnUpdate (){}
	public override void OnFixedUpdate (){}
	public override void OnExit (){}
}
