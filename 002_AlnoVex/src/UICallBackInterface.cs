using AlnoVex.audio;
using System.Collections.Generic;

namespace AlnoVex {
    /// <summary>
    /// Callback interface where operations are taken that requires 
    /// control over the UI in order to report progress and device states.
    /// </summary>
    public interface UICallBackInterface {
        /// <summary>
        /// Setting the sequence for the attached DalbeTor
        /// </summary>
        /// <param name="p"></param>
        void SetSequenceDuration(int p);

        /// <summary>
        /// Setting the speed on the local DalbeTor
        /// </summary>
        /// <param name="speed"></param>
        void SetSpeed(int speed);

        /// <summary>
        /// Updating the progress list
        /// </summary>
        /// <param name="amount"></param>
        void SequenceWritingFlashProgress(int amount);

        /// <summary>
        /// Write new flash memory byte and update the UI that the flash has changed.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        bool SequenceWriteFlash(byte p);

        /// <summary>
        /// Make the UI ready for interaction after finished write the sequence.
        /// </summary>
        void SequenceCloseWritingFlashWait();

        /// <summary>
        /// Increment progress bar one step.
        /// </summary>
        void IncrementProgress();

        /// <summary>
        /// Set the sound input mapping
        /// </summary>
        /// <param name="pamap">Possible options</param>
        /// <param name="selected">Selected option</param>
        void SetSoundMapping(List<PAMapper> pamap, int selected);

        /// <summary>
        /// Refresh the UI after settings change
        /// </summary>
        void RefreshView();
    }
}
