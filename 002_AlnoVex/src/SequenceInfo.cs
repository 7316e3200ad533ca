namespace AlnoVex
{
    /// <summary>
    /// The device memory slots a sequence can be written to (Sequence.WriteEEProm).
    /// </summary>
    public class SequenceInfo
    {
        public static class SequenceSlot
        {
            public const int SEQUENCE_SLOT_1 = 1;
            public const int SEQUENCE_SLOT_2 = 2;
            public const int SEQUENCE_SLOT_3 = 3;
        }
    }
}
