/*
 * Base MonoBehaviour of empty virtual callbacks, each taking one string message. The callbacks
 * cover login and session, view close, purchase and restore, requests, contacts export,
 * invitations with SMS checks, and invitation sharing. Subclasses override only the callbacks they
 * need, and any left alone does nothing.
 */
using UnityEngine;

/// <summary>
/// Partner Delegate Response Class
/// </summary>
public class PPDelegate : MonoBehaviour
{
	public virtual void onLogin( string msg ){}
	public virtual void onLoginFail( string msg ){}
	public virtual void onLogout( string msg ){}
	public virtual void onProfileChange( string msg ){}
	
	public virtual void onViewClose( string msg ){}
	
	/// <summary>
	/// The purchase group covers success, failure, retrying unfinished purchases and their count,
	/// property queries, incomplete purchases and restoring completed purchases.
	/// </summary>
	public virtual void onPurchase( string msg ){}
	public virtual void onPurchaseFail( string msg ){}
	public virtual void onRetryUnfinishedPurchaseStart( string msg ){}
	public virtual void onRetryUnfinishedPurchaseEnd( string msg ){}
	public virtual void onUnfinishedPurchaseItemCount( string msg ){}
	public virtual void onQueryPurchaseProperties( string msg ){}
	public virtual void onIncompletePurchase( string msg ){}
	public virtual void onRestoreCompletedPurchases( string msg ){}
	public virtual void onRestoreCompletedPurchasesFail( string msg ){}
	
	public virtual void onRequest( string msg ){}
	public virtual void onRequestFail( string msg ){}
	
	public virtual void onExportContacts( string msg ){}
	public virtual void onExportContactsFail( string msg ){}
	
	public virtual void onSendInvitation( string msg ){}
	public virtual void onSendInvitationFail( string msg ){}
	public virtual void onCheckUseServerSMS( string msg ){}
	public virtual void onCheckUseServerSMSFail( string msg ){}
	
	public virtual void onShareInvitation( string msg ){}
	public virtual void onShareInvitationFail( string msg ){}
}
