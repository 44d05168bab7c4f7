/*
 * Reports download progress as the fraction of finished steps.
 */
using System;

namespace SpreaderToolbox.Services
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public double Progress { get; }
        
        public DownloadProgressEventArgs(uint currentStep, uint totalSteps)
        {
            // Casting to double avoids integer division; step 3 of 4 gives 0.75.
            Progress = currentStep / (double)totalSteps;
        }
    }
}
