/*
 * Captures audio from a PortAudio input device and turns it into a vibration speed. initSounds
 * lists the input-capable devices, reports them to the UI and selects the default one.
 * SetWaveFormat sizes the sample buffer for that device, and Start opens a stream whose native
 * callback copies each 1024-frame block into the buffer. A timer then runs ReadData, which passes
 * the first channel through an FFT into 18 band levels. TimerCallback decays those levels, scales
 * each between its lower and upper limit and sends the largest, capped by maxVib, to SetSpeed. The
 * mouse methods let the user drag those limits and store them in the settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelviTor;
using System.Threading;

namespace AlnoVex.audio
{
    public class Sound
    {
        /// <summary>
        /// NUM_FREQUENCY matches the length of METER_FREQUENCY; DRAW_X_OFF is both the horizontal
        /// draw offset used by MouseDown and the top of the 0 to 15 speed scale in TimerCallback.
        /// </summary>
        public const int NUM_FREQUENCY = 18, DRAW_X_OFF=15, DRAW_Y_OFF=7;

        private IntPtr stream = IntPtr.Zero;
        /// <summary>
        /// Frames per buffer requested from PortAudio and also the FFT length; the stream callback
        /// ignores blocks of any other size.
        /// </summary>
        private static int SAMPLES = 1024;
        public int barHeight;
        public int barWidth;
        public int drawWidth;

        /// <summary>
        /// Band frequencies in Hz, each read from a single FFT bin in ReadData.
        /// </summary>
        private int[] METER_FREQUENCY = {30,60,80,90,100,150,200,330,480,660,880,1000,1500,2000,3000,5000,8000,12000};
        private PaWrapper.PaDeviceInfo paDevice;
        private int nBlockAlign;
        private int deviceNo;

        private IntPtr inParamPtr;
        private IntPtr outParamPtr = IntPtr.Zero;
        private PaWrapper.PaStreamCallbackDelegate streamCallBackDelegate = null;
        private int sensitivity;
        private int maxVib;

        private System.Threading.Timer animationTimer;
        private int delay;

        private double[] realIn;
        private double[] realOut;
        private double[] imagOut;
        private double[] amplOut;
        private int[] meter;
        /// <summary>
        /// Per-band bar heights: ReadData only raises them to new peaks and TimerCallback lowers
        /// them, giving peak hold with decay.
        /// </summary>
        public int[] meterDataCopy = new int[NUM_FREQUENCY];

        public const int SOUND_UPPER_DEFAULT = 70;
        public const int SOUND_LOWER_DEFAULT = 50;

        /// <summary>
        /// Interleaved 16-bit frames written by the native callback and read by ReadData;
        /// SetWaveFormat sizes it.
        /// </summary>
        private byte[] samples;

        public int[] selectorLimitHigh;
        public int[] selectorLimitLow;
        private bool selectionUp;
        /// <summary>
        /// Band being dragged by the mouse, or -1 when no drag is in progress.
        /// </summary>
        private int selectedSlot = -1;

        private int sampleBits;
        UICallBackInterface callBack;

        public Sound(UICallBackInterface cbi, int sensitivity, int maxVib)
        {
            this.callBack = cbi;
            // MouseMove edits these limit arrays and writes them back to the settings.
            this.selectorLimitHigh = StoredSettings.INSTANCE.SoundUpper;
            this.selectorLimitLow = StoredSettings.INSTANCE.SoundLower;

            realIn = new double[SAMPLES];
            realOut = new double[SAMPLES];
            imagOut = new double[SAMPLES];
            amplOut = new double[SAMPLES];
            meter = new int[NUM_FREQUENCY];
            this.sensitivity = sensitivity;
            this.maxVib = maxVib;
        }

        // Destructor shutting down port audio
        ~Sound()
        {
            PaWrapper.Pa_Terminate();
        }

        // Initialize sound sources
        public int initSounds()
        {
            int errorCode = PaWrapper.Pa_Initialize();
            Console.WriteLine("PAINIT:" + errorCode);
            // A negative PortAudio code means initialization failed; it is returned before any
            // device is listed.
            if (errorCode < 0){
                return errorCode;
            }
            int deviceCount = PaWrapper.Pa_GetDeviceCount();

            List<PAMapper> devices = new List<PAMapper>();
            // pick counts input devices listed before the default input, so it ends as the
            // default's index in the devices list, e.g. device 0 output-only, 1 input, 2 default
            // input gives pick 1, the slot of device 2.
            int pick = 0;
            int defaultInput = PaWrapper.Pa_GetDefaultInputDevice();
            bool foundDefault = false;
            for (int i = 0; i < deviceCount; i++) {
                PaWrapper.PaDeviceInfo device = PaWrapper.Pa_GetDeviceInfo(i);
                Console.WriteLine("Device: " + device.name);
                
                if (device.maxInputChannels>0) {
                    devices.Add(new PAMapper(device.name, i));
                    if (i == defaultInput) {
                        foundDefault = true;
                    }
                    if (!foundDefault) {
                        pick++;
                    }
                }
            }
            callBack.SetSoundMapping(devices, pick);
            SetWaveFormat(devices[pick]);
            return errorCode;
        }

        // Set wave format
        public void SetWaveFormat(PAMapper map) {
            // A running stream is stopped first and restarted afterwards, so the new device and
            // buffer take effect.
            bool active = IsActive;
            if (active) {
                stop();
            }
            
            deviceNo = map.GetID();

            paDevice = PaWrapper.Pa_GetDeviceInfo(deviceNo);
            sampleBits = 16;
            // Bytes per frame: a two-channel device with 16-bit samples gives 2 * 2 = 4, so the
            // buffer holds 1024 * 4 = 4096 bytes.
            nBlockAlign = paDevice.maxInputChannels * (sampleBits / 8);
            samples = new byte[SAMPLES * nBlockAlign];
            if (active) {
                Start();
            }
        }

        // Start play
        public void Start()
        {
            // Any earlier stream, timer and parameter memory are released first, so Start can be
            // called repeatedly.
            stop();
            try
            {
                stream = IntPtr.Zero;
                IntPtr userData = new IntPtr(0);
                PaWrapper.PaStreamParameters paInput = new PaWrapper.PaStreamParameters();
                paInput.channelCount = paDevice.maxInputChannels;
                paInput.device = deviceNo;
                paInput.sampleFormat = PaWrapper.PaSampleFormat.paInt16; 
                paInput.suggestedLatency = paDevice.defaultLowInputLatency;
                Console.WriteLine("input " + paInput.ToString());
                // Pa_OpenStream takes a pointer, so the parameters are copied into unmanaged
                // memory, which stop frees.
                inParamPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(paInput));
                System.Runtime.InteropServices.Marshal.StructureToPtr(paInput, inParamPtr, false);
                // Kept in a field so the delegate stays reachable while the native stream may call
                // it; stop clears it only after closing the stream.
                streamCallBackDelegate = new PaWrapper.PaStreamCallbackDelegate(myPaStreamCallback);
                // framesPerBuffer equal to SAMPLES makes each callback deliver exactly one FFT
                // block.
                int val = PaWrapper.Pa_OpenStream(out stream, inParamPtr, outParamPtr, paDevice.defaultSampleRate, (uint)Sound.SAMPLES, PaWrapper.PaStreamFlags.paNoFlag, streamCallBackDelegate, userData);
                Console.WriteLine("Err " + PaWrapper.Pa_GetErrorText(val));

                int val2 = PaWrapper.Pa_StartStream(stream);
                // A stream that did not open or start is closed again, and no animation runs.
                if (val < 0 || val2 < 0)
                {
                    stop();
                    return;
                }
                
                // The timer fires every 10 ms, so TimerCallback runs about 100 times a second.
                delay = 10;

                StartAnimation();
            }
            catch
            {
                // On any exception everything is torn down before rethrowing, leaving the object
                // stopped.
                stop();
                throw;
            }
        }

        // Stop play
        public void stop() {
            try
            {
                // Disposing the timer first makes IsActive false and stops further ticks from
                // being scheduled while the stream is torn down.
                if (animationTimer != null){
                    animationTimer.Dispose();
                    animationTimer = null;
                }

                if (stream != IntPtr.Zero){
                    int retVal = PaWrapper.Pa_StopStream(stream);
                    Console.WriteLine("Stop: " + PaWrapper.Pa_GetErrorText(retVal));
                    // Stopping is retried every 20 ms until PortAudio reports success, or that the
                    // stream is not running (it failed to start); only then is the stream closed.
                    while (retVal != 0 && retVal != PaWrapper.paStreamIsStopped) {
                        Thread.Sleep(20);
                        retVal = PaWrapper.Pa_StopStream(stream);
                        Console.WriteLine("Stop: " + PaWrapper.Pa_GetErrorText(retVal));
                    }
                    PaWrapper.Pa_CloseStream(stream);
                }
                stream = IntPtr.Zero;

                if (inParamPtr != IntPtr.Zero){
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(inParamPtr);
                }
                inParamPtr = IntPtr.Zero;
            }
            catch(Exception x)
            {
                // Teardown errors are logged and swallowed, so Start's failure paths can call stop
                // without a second exception.
                Console.WriteLine("Can't stop " + x.ToString());
                // Do nothing
            }
            streamCallBackDelegate = null;
      }

        /// <summary>
        /// Runs on a timer thread each tick and turns the current band levels into one speed.
        /// </summary>
        protected void TimerCallback(object thisObject) {
            try {
                // Read whatever sound is being played
                ReadData();

                int speed = 0;
                int limitu, limitl;
                double diff;
                int bar;
                int iscaled = 0;
                for (int i = 0; i < NUM_FREQUENCY; i++) {
                    bar = meterDataCopy[i];
                    // Decay rate
                    if (bar > 0){
                        // A bar falls 4 per tick unless louder sound arrives, so a peak of 40
                        // reaches 0 after 10 ticks.
                        bar -= 4;
                        if (bar < 0){
                            bar = 0;
                        }
                    }
                    meterDataCopy[i] = bar;
                    // Normalize height
                    limitu = selectorLimitHigh[i];
                    limitl = selectorLimitLow[i];
                    // Bands at or below their lower limit add nothing; between limits the level is
                    // scaled to 0 to 15, e.g. low 50, high 70, bar 60 gives 10 / 20 * 15 = 7.5,
                    // truncated to 7; at or above the upper limit gives 15.
                    if (bar > limitl){
                        if (bar < limitu){
                            double difx = bar - limitl;
                            diff = limitu - limitl;
                            iscaled = (int)((difx / diff) * (DRAW_X_OFF)); 
                            // The loudest band sets the speed, e.g. 5 and 8 give 8.
                            speed = Math.Max(speed, iscaled);
                        }else {
                            speed = 15;
                        }
                    }
                }
                // maxVib caps the result, e.g. a band past its limit gives 15 but maxVib 10 sends
                // 10.
                if (maxVib < speed){
                    speed = maxVib;
                }
                callBack.SetSpeed(speed);
                callBack.RefreshView();

            }
            catch (Exception e){
                Console.Write(e.StackTrace);
                // Do nothing if someone was messing with the
                // animation while it is disposing
            }
        }

        // PA callback
        public PaWrapper.PaStreamCallbackResult myPaStreamCallback(IntPtr input, IntPtr output, uint frameCount, ref PaWrapper.PaStreamCallbackTimeInfo timeInfo, PaWrapper.PaStreamCallbackFlags statusFlags, IntPtr userData) {
            try
            {
                if (frameCount != Sound.SAMPLES)
                {
                    Console.WriteLine("WRON|G FRAMES");
                }
                else if (input != IntPtr.Zero) {
                    System.Runtime.InteropServices.Marshal.Copy(input, samples, 0, Sound.SAMPLES * nBlockAlign);  
                }
            }
            catch(Exception j)
            {
                Console.WriteLine(j.ToString());
                // Do nothing
            }
            // Returning paContinue every time keeps the stream running until stop; a failed block
            // is logged and skipped.
            return PaWrapper.PaStreamCallbackResult.paContinue;
        }

        // Read the latest sound sample
        public void ReadData() {
            try
            {
                int count = 0;

                for (uint i = 0; i < Sound.SAMPLES; i++)
                {
                    int v = samples[count];
                    count++;
                    if (sampleBits > 8)
                    {
                        // Samples are little-endian: the high byte is shifted in and the sum cast
                        // to short to restore the sign, e.g. 255 and 255 give 65535, which becomes
                        // -1.
                        v = (short)(v + (samples[count] << 8));
                        count++;
                    }
                    // The other samples of each frame are skipped, so only the first channel is
                    // analysed.
                    for (int c = 1; c < paDevice.maxInputChannels; c++)
                    {
                        count++;
                        if (sampleBits > 8)
                        {
                            count++;
                        }
                    }

                    realIn[i] = v;
                }
                
                // A real-only FFT over the 1024 samples; Norm then fills amplOut for the first 512
                // bins, which reach half the sample rate.
                WindowsMedia.DSP.FFT.Compute((uint) SAMPLES, realIn, null, realOut, imagOut, false);
                WindowsMedia.DSP.FFT.Norm((uint)SAMPLES / 2, realOut, imagOut, amplOut);

                // Bands at or above half the sample rate have no bin and keep level 0.
                int numFrequency = (int)(paDevice.defaultSampleRate / 2);
                // Reference level for a full-scale signal, 32767 squared for 16-bit input; each
                // level is sensitivity times the log10 ratio to it.
                double defaultLevel = Math.Pow(128, 2);
                if (sampleBits > 8)
                    defaultLevel = Math.Pow(Int16.MaxValue, 2);
                int level;
                int pos;
                
                for (int i = 0; i < NUM_FREQUENCY; i++)
                {
                    level = 0;
                    if (METER_FREQUENCY[i] < numFrequency)
                    {
                        // Bin index for the band, e.g. at 44100 Hz a 1000 Hz band gives 1000 *
                        // 1024 / 44100 = 23.2, truncated to bin 23.
                        pos = (int)(METER_FREQUENCY[i] * Sound.SAMPLES / paDevice.defaultSampleRate);
                        level = (int)(sensitivity * Math.Log10(amplOut[pos] / defaultLevel));
                        
                    }
                    if(meterDataCopy[i] < level){
                        meterDataCopy[i] = level;
                    }
                }
                
            }
            catch
            {
                // Do nothing
            }
        }

        // Writing chars to sample file
        private void WriteChars(BinaryWriter wrtr, string text) {
            // Each char is written on its own, so unlike BinaryWriter.Write(string) no length
            // prefix precedes the text.
            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                wrtr.Write(c);
            }
        }

        // Starting animation
        protected bool StartAnimation() {
            // A new timer is created dormant with -1 periods, then set to fire after delay ms and
            // every delay ms; an existing timer is only rescheduled.
            if (!IsActive) {
                TimerCallback timerDelegate = new TimerCallback(TimerCallback);
                animationTimer = new System.Threading.Timer(timerDelegate, this, -1, -1);
            }
            return animationTimer.Change(delay, delay);
        }

        // Is a animation active ?
        public bool IsActive {
            get {
                // After Start this also means the stream opened and started, because a failed
                // start returns before any timer is created.
                return (animationTimer != null);
            }
        }

        /// <summary>
        /// Y is converted to a height above the bar base, barHeight + 7 - Y, and X to a band index,
        /// each band being drawWidth / 18 wide after the 15-pixel left offset.
        /// </summary>
        public void MouseDown(int X, int Y) {
            int Ypos = this.barHeight + Sound.DRAW_Y_OFF - Y;
            int eachWidth = this.drawWidth / Sound.NUM_FREQUENCY;
            this.selectedSlot = (X- Sound.DRAW_X_OFF) / eachWidth;
            if (selectedSlot < NUM_FREQUENCY){
                // A click above the midpoint of the band's limits drags the upper one, e.g. limits
                // 50 and 70 give middle 60, so height 65 drags the upper limit.
                int middle = (this.selectorLimitHigh[selectedSlot] - this.selectorLimitLow[selectedSlot]) / 2 + this.selectorLimitLow[selectedSlot];
                this.selectionUp = Ypos > middle;
                MouseMove(X, Y);
            } else{
                // A click right of the last band cancels any drag.
                this.selectedSlot = -1;
            }
        }

        public void MouseMove(int X, int Y) {
            if (selectedSlot >= 0) {
                int Ypos = this.barHeight - (Y - Sound.DRAW_Y_OFF);
                int selected;
                if (this.selectionUp) {
                    selected = this.selectorLimitHigh[selectedSlot];
                }
                else {
                    selected = this.selectorLimitLow[selectedSlot];
                }
                // The dragged height is clamped to 8 through barHeight - 5.
                if (Ypos < 8) {
                    Ypos = 8;
                }
                if (Ypos > this.barHeight - 5) {
                    Ypos = this.barHeight - 5;
                }
                if (Ypos != selected) {
                    if (this.selectionUp) {
                        // Dragging one limit onto or past the other pushes the other 2 beyond it,
                        // e.g. upper dragged to 45 with lower 50 sets lower to 43, so upper stays
                        // above lower.
                        if (this.selectorLimitLow[selectedSlot] >= Ypos) {
                            this.selectorLimitLow[selectedSlot] = Ypos - 2;
                        }
                        this.selectorLimitHigh[selectedSlot] = Ypos;
                    }
                    else {
                        if (this.selectorLimitHigh[selectedSlot] <= Ypos) {
                            this.selectorLimitHigh[selectedSlot] = Ypos + 2;
                        }
                        this.selectorLimitLow[selectedSlot] = Ypos;
                    }
                    // The edited arrays are written back to the settings after every change.
                    StoredSettings.INSTANCE.SoundUpper = this.selectorLimitHigh;
                    StoredSettings.INSTANCE.SoundLower = this.selectorLimitLow;
                    // While the timer runs it refreshes the view each tick, so only an idle meter
                    // needs an explicit refresh.
                    if (!IsActive) {
                        callBack.RefreshView();
                    }
                }
            }
        }
        public void MouseUp(int X, int Y) {
            this.selectedSlot = -1;
        }

        /// <summary>
        /// Takes effect at the next ReadData, scaling the logarithmic band levels.
        /// </summary>
        public void SetSensitivity(int value) {
            this.sensitivity = value;
        }

        /// <summary>
        /// Takes effect at the next timer tick as the cap on the speed sent to SetSpeed.
        /// </summary>
        public void SetMaxVibration(int value) {
            this.maxVib = value;
        }
    }
}
