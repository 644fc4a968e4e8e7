/// <summary>
/// Settings and status enums for video capture: capture-view position, composite mode, face-camera
/// settings, SDK support status, and video type.
/// </summary>
public enum RECXCaptureViewPosition
{
	RECXCaptureViewPositionLeftTop = 0,
	RECXCaptureViewPositionRightTop,
	RECXCaptureViewPositionLeftBottom,
	RECXCaptureViewPositionRightBottom,
	RECXCaptureViewPositionTopCenter,
	RECXCaptureViewPositionBottomCenter,
	RECXCaptureViewPositionLeftCenter,
	RECXCaptureViewPositionRightCenter
}

public enum RECXCompositeVideoMode
{
	/// <summary>
	/// Numbering starts at 1, so default(RECXCompositeVideoMode), which is 0, matches no named
	/// mode.
	/// </summary>
	RECXCompositeVideoModeRecordVideoAndFaceCamera = 1,
	RECXCompositeVideoModeClientSynthesisVideoAndFaceCamera,
	RECXCompositeVideoModeServerSynthesisVideoAndFaceCamera
}

public enum RECXFaceCameraSettingType
{
	RECXFaceCameraSettingTypeVideo = 0,
	RECXFaceCameraSettingTypeVideoCamera,
	RECXFaceCameraSettingTypeVideoVoice
}

public enum RECXSDKSupportedStatus
{
	RECXSDKSupportedStatusNotSupported = 0,
	RECXSDKSupportedStatusSupported,
	RECXSDKSupportedStatusUnknown
}

public enum RECXVideoType
{
	/// <summary>
	/// The null type takes 0, so an unset value reads as RECXVideoTypeNull.
	/// </summary>
	RECXVideoTypeNull = 0,
	RECXVideoTypeOPENREC,
	RECXVideoTypeYoutube,
	RECXVideoTypeNiconico
}
