/*
 * Plain data holder for one purchase or inventory record; error stays "no_errors" unless a failure
 * sets it.
 */
using UnityEngine;

public class FFPurchaseResponse 
{
	public int response;
	public string message;
	public string receipt;
	public string signature;
	public string error = "no_errors";
	public string itemID;
	public string purchaseState;
}
