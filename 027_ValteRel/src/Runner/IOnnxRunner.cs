/*
 * Declares two image-processing entry points, each taking a payload, an ImageStorage and an
 * optional raw-value flag.
 */
using ValteRel.Models;

namespace ValteRel.Runner;

public interface IOnnxRunner
{
    public EasyCheckResult ProcessImage(ImagePayload imagePayload, ImageStorage imageStorage,
        bool showRawValue = false);

    public EasyCheckResult ProcessImageFullAi(ImagePayload imagePayload, ImageStorage imageStorage,
        bool showRawValue = false);
}
