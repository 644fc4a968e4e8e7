/*
 * Loads the coupon scene when this object receives a click event.
 */
using UnityEngine;

public class CouponEventBtn : MonoBehaviour
{
	
	private void Awake()
	{
		
	}
	
	// Use this for initialization
	private void Start()
	{

	}
	
	private void OnClickEvent()
	{
		CommonTools.LoadLevel("CouponeScene", true);
	}
}
