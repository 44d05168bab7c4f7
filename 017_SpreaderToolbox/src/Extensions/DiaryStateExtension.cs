/*
 * Prefers the WorkingWidthElement's value when one is set, else the diary's initial spread
 * setting, which may be null.
 */
using SpreaderToolbox.Models.State;

namespace SpreaderToolbox.Extensions
{
    public static class DiaryStateExtension
    {
        public static double? ResolveWorkingWidth(this DiaryState diaryState)
        {
            if (diaryState.WorkingWidthElement != null)
                return diaryState.WorkingWidthElement.Value;

            return diaryState.diary.initialSpreadSetting.workingWidth;
        }
    }
}
