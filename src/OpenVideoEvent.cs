/*
 * Declares EventArgs subclasses that carry data for recording and video-upload events: byte
 * buffers with lengths for recording start, data and stop, and a video id and type with a result
 * flag or progress value for uploads. Each class only holds public fields and has no logic. The
 * three buffer classes start with null arrays and a zero length until whoever raises the event
 * fills them.
 */
using UnityEngine;
using System;

public class RecordingEventArgs : EventArgs {
	public byte[] dataBuffer;
	public int dataLength;
	public float[] spectrums;
	
	// Constructor
	public RecordingEventArgs() {
		dataBuffer = null;
		dataLength = 0;
		spectrums = null;
	}
}

public class StartEventArgs : EventArgs {
	public byte[] headerBuffer;
	public int dataLength;
	
	// Constructor
	public StartEventArgs() {
		headerBuffer = null;
		dataLength = 0;
	}
}

public class StopEventArgs : EventArgs {
	public byte[] headerBuffer;
	public int dataLength;
	
	// Constructor
	public StopEventArgs() {
		headerBuffer = null;
		dataLength = 0;
	}
}

public class VideoFinishedUploadEventArgs : EventArgs {
	public string videoID;
	public RECXVideoType videoType;
	public bool success;
}

public class VideoUploadProgressEventArgs : EventArgs {
	public string videoID;
	public RECXVideoType videoType;
	public float progress;
}

public class VideoWillUploadEventArgs : EventArgs {
	public string videoID;
	public RECXVideoType videoType;
}

public class RecxFaceCameraSettingHiddenEventArgs : EventArgs {
	public RECXFaceCameraSettingType recordFaceCameraSettingType;
}
