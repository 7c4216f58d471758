using UnityEngine;

/// <summary>
/// A car's shadow: a quad laid on the road under the car, along the direction of the shadow light,
/// turned with the car and smaller the higher the car is above the road. It is hidden while no road
/// is found below.
/// </summary>
public class QuadShadowCaster : MonoBehaviour
{
	public GameObject shadowPrefab;
	public int surfaceMask;
	public Transform directionalLight;
	public float originalScale = 1f;
	// Height above the road at which the shadow is half its size.
	public float heightScaleFactor = 1f;
	public Vector3 shadowFinalPosOffset = Vector3.zero;
	
	private Transform xForm;
	private Transform shadow;
	private bool visibleState = true;
	
	void Awake()
	{
		xForm = transform;
	}
	
	// The shadow is made in Start, after whoever added this component has set its fields.
	void Start()
	{
		if (shadowPrefab != null)
		{
			shadow = ((GameObject)Instantiate(shadowPrefab)).transform;
		}
	}
	
	void LateUpdate()
	{
		if (shadow == null)
			return;
		
		Vector3 lightDir = directionalLight != null ? directionalLight.forward : Vector3.down;
		RaycastHit hit;
		if (!Physics.Raycast(xForm.position - lightDir, lightDir, out hit, 100f, surfaceMask))
		{
			SetVisibleState(false);
			return;
		}
		
		SetVisibleState(true);
		float height = Mathf.Max(hit.distance - 1f, 0f);
		float scale = originalScale * heightScaleFactor / (heightScaleFactor + height);
		
		Vector3 forward = xForm.forward - hit.normal * Vector3.Dot(xForm.forward, hit.normal);
		if (forward == Vector3.zero)
			forward = Vector3.Cross(xForm.right, hit.normal);
		
		shadow.position = hit.point + shadowFinalPosOffset;
		shadow.rotation = Quaternion.LookRotation(forward, hit.normal);
		shadow.localScale = new Vector3(scale, scale, scale);
	}
	
	public void SetVisibleState(bool visible)
	{
		if (shadow == null || visibleState == visible)
			return;
		
		visibleState = visible;
		shadow.gameObject.active = visible;
	}
	
	void OnDestroy()
	{
		if (shadow != null)
			Destroy(shadow.gameObject);
	}
}
