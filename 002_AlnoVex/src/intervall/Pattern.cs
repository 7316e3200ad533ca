using System;
using System.Threading;

namespace AlnoVex.intervall
{
    // Class that controlls the sequence playback
    public class Pattern
    {
        /// <summary>
        /// Set false to end the Worker loop and set true again only once a new worker thread has
        /// been created.
        /// </summary>
        public bool running = false;                            // Flag if playback is running
        public int intervallValue = 10;                         // Timer intervall for calls to the setSpeed() method
        private int minValue;                                   // Minimum value for the patterns
        private int maxValue;                                   // Maximum value for the patterns
        public PatternRunner runView;                           // PatternRunner that is meant for use by the GUI
        private PatternRunner runDevice;                        // PatternRunner that is meant for use by the pattern itself
        private SetSpeed setSpeed;                              // Function to set pattern value
        public Thread workerThread;                             // Background task for executing the timed run

        // Constructor
        public Pattern(int width, int height)
        {
            running = false;

            runView = new PatternRunner();
            runDevice = new PatternRunner();
            // Both runners start from reset so the GUI preview and the device playback begin at
            // the same point.
            runView.reset();
            runDevice.reset();
        }

        // Selecting minimum and maximum values for the pattern
        public void SetMinMax(int min, int max)
        {
            // Every settings change resets and configures both runners the same way, so the view
            // runner stays in step with the one driving the device.
            runView.reset();
            runDevice.reset();
            this.minValue = min;
            this.maxValue = max;
            runView.setRange(minValue, maxValue);
            runDevice.setRange(minValue, maxValue);
        }

        // Changing minimum pattern behaviours
        public void MinPatternChanged(bool minRnd, bool minIncr)
        {
            runView.reset();
            runDevice.reset();
            runView.minRand = minRnd;
            runView.minIncr = minIncr;
            runDevice.minRand = minRnd;
            runDevice.minIncr = minIncr;
        }

        // String representation of player for displaying 
        public override string ToString()
        {
            return "BaseImpl";
        }
        
        // Start timed playback of the pattern
        public virtual void playIntervall(SetSpeed setSpeed)
        {
            // The callback is stored before the thread starts because Worker reads this field on
            // every step.
            this.setSpeed = setSpeed;

            running = false;
            // Any earlier worker is aborted and joined before the new one starts, so only one
            // thread ever calls setSpeed.
            if (workerThread != null)
            {
                workerThread.Abort();
                workerThread.Join();
            }

            running = true;
            workerThread = new Thread(new ThreadStart(Worker));
            workerThread.Start();
        }

        // Stop the pattern from playing
        public void stop()
        {
            running = false;
            if (workerThread != null)
            {
                workerThread.Abort();
                workerThread.Join();
            }
        }

        // Worker that executes the playback
        public virtual void Worker()
        {
            // Reset here so each playback run starts the pattern from its beginning.
            running = true;
            //Calculate the steps for the interval and reset pattern
            runDevice.reset();

            while (running)
            {
                // Each step waits intervallValue + 40 ms, so the default of 10 gives one speed
                // update every 50 ms.
                int next = runDevice.nextstep();
                //Set the speed
                setSpeed(next);
                //Sleep for the intervall value
                Thread.Sleep(intervallValue + 40);
            }
        }

        // Step controls have changed
        public void StepChanged(bool up, bool down)
        {
            //Resetting the paramters for the pattern 
            runView.reset();
            runDevice.reset();
            //Set the step settings in both runners
            runView.setSteps(up, down);
            runDevice.setSteps(up, down);
        }

        // Changing the behaviour of the set maximum pattern
        public void MaxPatternChanged(bool maxRnd, bool maxIncr)
        {
            //Resetting the paramters for the pattern 
            runView.reset();
            runDevice.reset();
            //Configure the control behaviour in both runners
            runView.maxRand = maxRnd;
            runView.maxIncrem = maxIncr;
            runDevice.maxRand = maxRnd;
            runDevice.maxIncrem = maxIncr;
        }
    }
}
