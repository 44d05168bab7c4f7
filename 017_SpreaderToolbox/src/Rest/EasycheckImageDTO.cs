namespace SpreaderToolbox.Rest
{
    /// <summary>
    /// An EasyCheck photo sent to the backend's file storage (POST
    /// toolbox/api/file-storages/easycheck/{gray}): the JPEG as base64.
    /// </summary>
    public class EasycheckImageDTO
    {
        public string fileName { get; set; }

        public string fileType { get; set; }

        public string blob { get; set; }

        public long size { get; set; }
    }
}
