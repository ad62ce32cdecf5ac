using UnityEngine;

public class StationaryCrane : MonoBehaviour {

	public UltimateRope Rope;
	public float RopeExtensionSpeed;
	private float m_fRopeExtension;

	public Transform CranePart;
	public Transform ModelPart;

	public float UpperPartRotateSpeed = 20f;
	public float CraneMoveSpeed = 3.0f;
	public float RopeExtensibleLength = 12f;
	// Use this for initialization
	void Start () {
		m_fRopeExtension = Rope != null ? Rope.m_fCurrentExtension : 0;

		if (Rope != null) {
			foreach (UltimateRope.RopeNode node in Rope.RopeNodes) {
				node.goNode.layer = LayerMask.NameToLayer("Rope");
			}
		}
	}
	
	// Update is called once per frame
	void Update () {		
		if(Input.GetKey(KeyCode.O)){
			m_fRopeExtension += (Time.deltaTime * RopeExtensionSpeed);
		}
		if(Input.GetKey(KeyCode.I)){
			m_fRopeExtension -= (Time.deltaTime * RopeExtensionSpeed);			
		}
		if(Input.GetKey(KeyCode.Alpha1)){
			RotateMesh(-1);
		}
		if(Input.GetKey(KeyCode.Alpha3)){
			RotateMesh(1);			
		}
		if(Input.GetKey(KeyCode.V)) {
			MoveCrane(1);
		}

		if(Input.GetKey(KeyCode.B)) {
			MoveCrane(-1);
		}

		// Limit extension
		if(Rope != null){
			m_fRopeExtension = Mathf.Clamp(m_fRopeExtension, 0, RopeExtensibleLength);
			// Only the difference is passed, so a target of 4 with a current extension of 3.5
			// extends the rope by 0.5.
			Rope.ExtendRope(UltimateRope.ERopeExtensionMode.LinearExtensionIncrement, m_fRopeExtension - Rope.m_fCurrentExtension);
		}
	}

	public void RotateMesh(int direction) {
		// The turn is UpperPartRotateSpeed degrees per second scaled by deltaTime, with direction
		// giving the sign.
		ModelPart.Rotate(new Vector3(0, 1, 0), Time.deltaTime * UpperPartRotateSpeed * direction, Space.Self);
	}

	public void MoveCrane(int direction) {
		if(CranePart != null) {
			float x = CranePart.transform.localPosition.x + Time.deltaTime * direction * CraneMoveSpeed;
			// The crane part's local x is held between -22 and -8.
			x = Mathf.Clamp(x, -22, -8);
			CranePart.transform.SetLocalPositionX(x);
		}
	}
}
