namespace SpreaderToolbox.Spreading.Models
{
    /// <summary>
    /// The diary a spreader (by machine number) reports as its current one, and its state.
    /// </summary>
    public class ActiveDiaryModel
    {
        public ActiveDiaryModel(string machineNumber, string diaryId, ArgusXtState state)
        {
            MachineNumber = machineNumber;
            DiaryId = diaryId;
            State = state;
        }

        public string MachineNumber { get; }

        public string DiaryId { get; }

        public ArgusXtState State { get; }
    }
}
