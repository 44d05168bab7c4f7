/*
 * Keys for diary synchronization options. Four are fixed snake-case strings; the last uses nameof,
 * so its value equals its own identifier text.
 */
namespace SpreaderToolbox.Synchronization.Entities.Diaries;

public static class DiarySynchronizationOptionKeys
{
    public const string MACHINE_NUMBER_KEY = "machine_number";
    public const string ACTIVATE_DIARY_KEY = "activate_diary";
    public const string SPECIFIC_DIARY_ID_OPTION = "specific_diary_id";
    public const string APPLY_TIMESTAMP_ZERO_PATCH_KEY = "apply_timestamp_zero_patch_key";
    public const string DONT_INCLUDE_PRODUCT_PROPERTIES = nameof(DONT_INCLUDE_PRODUCT_PROPERTIES);
}
