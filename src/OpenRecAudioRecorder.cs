/*
 * Captures the game's audio output as 16-bit PCM through Unity's OnAudioFilterRead hook and can
 * also sum 16 magnitude bands per block. On Android it pushes each converted block to the recorder
 * through OpenVideoCaptureInterface. StartRecording and the delayed _internalStopRecording set
 * both the per-instance recording field and the static recordingFlag, which the audio callback
 * reads. Listeners get the 44-byte header buffer on start, each block's bytes in between, and on
 * stop a header that GenerateHeader fills from the byte count. A wall-clock budget drops blocks
 * that arrive faster than the expected byte rate, and OnApplicationPause resets the clock so
 * paused time is not counted.
 */
using UnityEngine;
using System;

public class OpenRecAudioRecorder : MonoBehaviour
{
    //callback delegates
    public event EventHandler<StartEventArgs> OnStartEvent;
    public event EventHandler<StopEventArgs> OnStopEvent;
    public event EventHandler<RecordingEventArgs> OnRecordingEvent;
    public event EventHandler<EventArgs> OnDestroyEvent;
    
    //aideo data
    private int headerSize = 44;  //default for uncompressed wav
    
    private byte[] dataBuffer;
    private byte[] headerBuffer;
    
    private StartEventArgs startArgs;
    private StopEventArgs stopArgs;
    private RecordingEventArgs recordingArgs;
    
    /// <summary>
    /// Static, so one StartRecording turns on writing for every instance of this component, while
    /// recording stays per-instance.
    /// </summary>
    private static bool recordingFlag = false;
    
    /// <summary>
    /// Running count of PCM bytes produced since StartRecording; it drives the drop check and the
    /// sizes written into the WAV header.
    /// </summary>
    private int audioDataLength = 0;
    
    /// <summary>
    /// Multiplier from float samples to 16-bit integers: 0.5 × 16384 = 8192.
    /// </summary>
    private int scaleFactor;
    
    public int ScaleFactor {
        get { return scaleFactor; }
        set { scaleFactor = value; }
    }

    //spectrum    
    [SerializeField]
    private bool needSpectrum = false;
    private float[] spectrums;
    private short tempData;
    private int spectrumIndex;
    
    public bool NeedSpectrum {
        get { return needSpectrum; }
        set { needSpectrum = value; }
    }

    [SerializeField]
    private bool recording = false;
    
    public bool Recording {
        get { return recording; }
        // The setter stores the given value.
        set { recording = value; }
    }

    //delay fix
    private bool applicationPaused = false;
    /// <summary>
    /// captureTime and lastTime are in DateTime ticks, 10,000,000 per second.
    /// </summary>
    private long captureTime = 0;
    private long lastTime = 0;
    /// <summary>
    /// Bytes per second of 16-bit stereo output, set only on non-iPhone platforms: 48000 Hz gives
    /// 192000.
    /// </summary>
    private int rate;
    
    private void Awake()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iPhone the rate is fixed at 44100 and rate stays 0, because the iPhone drop check
            // uses its own constant instead.
            EnableAudioSettings = false;
            OutputSampleRate = 44100;
            scaleFactor = 16384;
        }
        else
        {
            rate = AudioSettings.outputSampleRate * 4;//(2 bytes per sample = 16bit; * 2 channel)
            outputRate = AudioSettings.outputSampleRate;
            OpenVideoCaptureInterface.OPENREC_setSampleRate(AudioSettings.outputSampleRate);
            scaleFactor = 16400;
        }

        headerBuffer = new byte[headerSize];
        // One-byte placeholder; ConvertAndWrite grows it to the first block's size.
        dataBuffer = new byte[1];

        startArgs = new StartEventArgs();
        stopArgs = new StopEventArgs();
        recordingArgs = new RecordingEventArgs();
        spectrums = new float[16];
        
        applicationPaused = false;
    }

    private int outputRate;

    public int OutputSampleRate
    {
        get { return outputRate; }
        set
        {
            // With EnableAudioSettings false, any value is ignored and 44100 is applied, so the
            // header's sample rate then reads 44100.
            if (EnableAudioSettings)
            {
                outputRate = value;
                //Set Audio output rate
                AudioSettings.outputSampleRate = outputRate;
            }
            else
            {
                //fixed output rate
                outputRate = 44100;
                AudioSettings.outputSampleRate = outputRate;
            }
        }
    }

    bool enableAudioSettings;
    public bool EnableAudioSettings {
        get {
            return enableAudioSettings;
        }
        set {
            enableAudioSettings = value;
        }
    }

    private void Start()
    {
        if (!recording)
        {
            recording = false;
        }
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        if (OnDestroyEvent != null)
        {
            OnDestroyEvent(this, new EventArgs());
        }
    }

    public void StartRecording()
    {
        // A second call while recording is ignored. A new start resets the byte count and the
        // buffer, and sets lastTime so the drop budget counts from now.
        if (!recording)
        {
            dataBuffer = new byte[1];
            audioDataLength = 0;
            if (OnStartEvent != null)
            {
                startArgs.headerBuffer = headerBuffer;
                startArgs.dataLength = headerBuffer.Length;
                OnStartEvent(this, startArgs);
            }
            captureTime = 0;
            lastTime = DateTime.Now.Ticks;

            recording = true;
            recordingFlag = true;
        }
    }

    public void StopRecording()
    {
        //なぜかここでストップするとクラッシュするので、少し時間後に呼び出すようにする
        Invoke("_internalStopRecording", 1f);
    }

    void _internalStopRecording()
    {
        // Does nothing unless recording; the header is built only when OnStopEvent has a listener.
        if (recording)
        {
            recording = false;
            recordingFlag = false;
            if (OnStopEvent != null)
            {
                GenerateHeader();
                stopArgs.headerBuffer = headerBuffer;
                stopArgs.dataLength = headerBuffer.Length;
                OnStopEvent(this, stopArgs);
            }
            dataBuffer = new byte[1];
        }
    }

    void OnAudioFilterRead(float[] data, int channels)
    {
        //アプリケーションがPauseされた時は、録画を止め、Spectrumが止まるようにする
        if (applicationPaused)
        {
            return;
        }

        //録音中はデータを書き込む
        if (recordingFlag || needSpectrum)
        {
            // Adds the wall time since the last callback, so captureTime tracks elapsed time
            // outside pauses.
            captureTime += DateTime.Now.Ticks - lastTime;
            lastTime = DateTime.Now.Ticks;
            //多すぎるデータは捨てる
            if (Application.platform == RuntimePlatform.IPhonePlayer)//iOSの場合
            {
                if (audioDataLength > (Mathf.CeilToInt(176752.8f * (captureTime / 10000000f))))
                {
                    return;
                }
            }
            else if (Application.platform == RuntimePlatform.Android)//Androidの場合
            {
                // Drop rule: at 48000 Hz, rate is 192000, so after 0.5 s (5,000,000 ticks) the
                // limit is 96000 bytes. A block that arrives with more bytes than that already
                // written is skipped whole, and the count is left unchanged.
                if (audioDataLength > (Mathf.CeilToInt(rate * (captureTime / 10000000f))))
                {
                    return;
                }
            }
            // Also runs when only the spectrum is wanted; the returned length is added to
            // audioDataLength either way.
            int dataLength = ConvertAndWrite(data);
            audioDataLength += dataLength;
            
            if (OnRecordingEvent != null)
            {
                // Listeners receive the whole reused buffer; only its first dataLength bytes
                // belong to this block.
                recordingArgs.dataBuffer = dataBuffer;
                recordingArgs.dataLength = dataLength;
                recordingArgs.spectrums = spectrums;
                OnRecordingEvent(this, recordingArgs);
            }

			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
                //do nothing
            }
            else if (Application.platform == RuntimePlatform.Android)//Androidの場合
            {
                OpenVideoCaptureInterface.OPENREC_WriteBytes(dataBuffer, AudioSettings.dspTime);
            }
        }

    }

    //convert to PCM 16bit + write to file
    private int ConvertAndWrite(float[] dataSource)
    {
        // Two bytes per float sample, and the data is interleaved, so 1024 stereo frames give 2048
        // floats and 4096 bytes.
        int convertedLength = dataSource.Length * 2;

        // The buffer only grows, so once enlarged it is reused for later blocks.
        if (dataBuffer.Length < convertedLength)
        {
            dataBuffer = new byte[convertedLength];
        }

        if (needSpectrum)
        {
            Array.Clear(spectrums, 0, spectrums.Length);
        }
        for (int i = 0; i < dataSource.Length; i++)
        {
            if (needSpectrum)
            {
                // Every 128 samples feed one of 16 bands; samples past 2048 go into the last
                // band.
                spectrumIndex = Mathf.Min(i / (128), spectrums.Length - 1);
                spectrums[spectrumIndex] += Mathf.Abs(dataSource[i]);
            }
            if (recordingFlag)
            {
                // Each sample is scaled and written at offset i × 2 in BitConverter's platform
                // byte order; with scaleFactor 16400, a sample of 0.5 becomes 8200.
                tempData = (short)(dataSource[i] * scaleFactor);
                Byte[] tempChunk = BitConverter.GetBytes(tempData);
                tempChunk.CopyTo(dataBuffer, i * 2);
            }
        }
        
        return convertedLength;
    }

    //using minimum buffer, write header
    private void GenerateHeader()
    {
        // The MemoryStream wraps the existing 44-byte array, so the writes below fill it in place
        // and total exactly 44 bytes.
        using (var writer = new System.IO.MemoryStream(headerBuffer))
        {
            Byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
            writer.Write(riff, 0, 4);

            // The RIFF size leaves out the first 8 bytes: 192000 data bytes give 192000 + 44 − 8 =
            // 192036.
            Byte[] chunkSize = BitConverter.GetBytes(audioDataLength + headerSize - 8);
            writer.Write(chunkSize, 0, 4);

            Byte[] wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
            writer.Write(wave, 0, 4);

            Byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
            writer.Write(fmt, 0, 4);

            Byte[] subChunk1 = BitConverter.GetBytes(16);
            writer.Write(subChunk1, 0, 4);

            UInt16 two = 2;
            UInt16 one = 1;

            Byte[] audioFormat = BitConverter.GetBytes(one);
            writer.Write(audioFormat, 0, 2);

            Byte[] numChannels = BitConverter.GetBytes(two);
            writer.Write(numChannels, 0, 2);

            Byte[] sampleRate = BitConverter.GetBytes(outputRate);
            writer.Write(sampleRate, 0, 4);

            // The byte rate assumes two channels of two bytes each: 44100 × 4 = 176400; the block
            // align written below is the matching 4.
            Byte[] outputRateMul = BitConverter.GetBytes((outputRate * 4));
            writer.Write(outputRateMul, 0, 4);

            UInt16 four = 4;
            Byte[] blockAlign = BitConverter.GetBytes(four);
            writer.Write(blockAlign, 0, 2);

            UInt16 sixteen = 16;
            Byte[] bitsPerSample = BitConverter.GetBytes(sixteen);
            writer.Write(bitsPerSample, 0, 2);

            Byte[] data = System.Text.Encoding.UTF8.GetBytes("data");
            writer.Write(data, 0, 4);

            Byte[] dataPos = BitConverter.GetBytes(audioDataLength);
            writer.Write(dataPos, 0, 4);
        }
    }

    //delays
    private void OnApplicationPause(bool paused)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (!paused)
            {
                // Resuming resets lastTime so the paused span is not added to captureTime and the
                // drop budget does not jump.
                lastTime = DateTime.Now.Ticks;
                applicationPaused = false;
            }
            else
            {
                applicationPaused = true;
                //iOSはフォーカスを失っても継続して動くみたい・・・？
                if (OpenVideoCaptureInterface.OPENREC_IsRecording())
                {
                    OpenVideoCaptureInterface.OPENREC_applicationWillResignActive();
                }
            }
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
            if (!paused)
            {
                lastTime = DateTime.Now.Ticks;
                applicationPaused = false;
            }
            else
            {
                applicationPaused = true;
                //Androidは素直に止めるみたい
                if (OpenVideoCaptureInterface.OPENREC_IsRecording())
                {
                    // On Android, a pause during recording stops the recording outright, while the
                    // iPhone branch only calls OPENREC_applicationWillResignActive.
                    OpenVideoCaptureInterface.OPENREC_stopRecording();
                }
            }
        }
    }

    public void CopyStatus(OpenRecAudioRecorderStatus status)
    {
        status.recording = recording;
        status.bufferLength = dataBuffer.Length;
        status.lastTime = lastTime;
        status.audioDataLength = audioDataLength;
        status.captureTime = captureTime;
    }

    /// <summary>
    /// Restores the counters and timestamps from a snapshot. The buffer is recreated at the saved
    /// length but zeroed, and the static recordingFlag is left as it was.
    /// </summary>
    public void SetStatus(OpenRecAudioRecorderStatus status)
    {
        recording = status.recording;
        dataBuffer = new byte[status.bufferLength];
        lastTime = status.lastTime;
        audioDataLength = status.audioDataLength;
        captureTime = status.captureTime;
    }
}


/// <summary>
/// Plain snapshot of the recorder's counters, filled by CopyStatus and read back by SetStatus.
/// </summary>
public class OpenRecAudioRecorderStatus
{
    public bool recording;
    public int bufferLength;
    public long lastTime;
    public int audioDataLength;
    public long captureTime;
}
