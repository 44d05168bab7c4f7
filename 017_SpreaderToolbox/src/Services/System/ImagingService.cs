/*
 * Estimates two masses from a photo of markers. The image is decoded, made grayscale, inverted,
 * turned back into RGB and binarized with Otsu's threshold. Blobs are then found for a head marker
 * and a body marker, using settings from the RsdKeySetup singleton. Each chosen blob's area is
 * divided by its marker area and mapped linearly into a mass range. The result holds the image
 * rotated to the head blob's orientation as PNG, plus a mass string.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Accord.Imaging;
using Accord.Imaging.Filters;
using Accord.Math;
using SkiaSharp;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Models.Intern.EasyCheckModels;

namespace SpreaderToolbox.Services.System;

public partial class ImagingService : IProcessImage
{
	public async Task<ProcessedImagePayload> Process(ImagePayload image)
	{
		using (var bitmap = SKBitmap.Decode(image.ImageData))
		{
			var newImage = bitmap.AccordToGrayScale();

			Invert invert = new Invert();
			invert.ApplyInPlace(newImage);

			GrayscaleToRGB rgbFilter = new GrayscaleToRGB();
			var newImageColorFiltered = rgbFilter.Apply(newImage);

			var threshold = new OtsuThreshold();
			threshold.ApplyInPlace(newImageColorFiltered);

			// Each part either passes the configured origin and merge option or keeps every blob
			// whose area reaches the configured minimum. An empty result ends processing with a
			// "No marker found" payload.
			var headBlobs = RsdKeySetup.Instance.head.UseLargestBlobOnly
				? ProcessImagePath(bitmap, newImageColorFiltered, RsdKeySetup.Instance.head.BlobOrigin, RsdKeySetup.Instance.head.MergeRelevantBlobs)
				: ProcessImagePath(bitmap, newImageColorFiltered, filter: blob => blob.Area >= RsdKeySetup.Instance.head.MinBlobArea);

			if (headBlobs.Length == 0)
			{
				return new ProcessedImagePayload(null, null, "No marker found");
			}

			// Picks the head blob whose orientation is closest to the image orientation, modulo
			// 180. For example, with an image at 10 and blobs at 100 and 200, the distances are 90
			// and 190 % 180 = 10, so index 1 is chosen.
			var distances = headBlobs.Select(x => Math.Abs(image.Orientation - x.Orientation) % 180);
			var minIndichDistance = distances.MinIndex();

			var headBlob = headBlobs[minIndichDistance];
			float pixelsPerMeter = headBlob.Area / RsdKeySetup.Instance.head.MarkerArea;
			var bodyBlobs = RsdKeySetup.Instance.body.UseLargestBlobOnly
				? ProcessImagePath(bitmap, newImageColorFiltered, RsdKeySetup.Instance.body.BlobOrigin, RsdKeySetup.Instance.body.MergeRelevantBlobs)
				: ProcessImagePath(bitmap, newImageColorFiltered, filter: blob => blob.Area >= RsdKeySetup.Instance.body.MinBlobArea);

			if (bodyBlobs.Length == 0)
			{
				return new ProcessedImagePayload(null, null, "No marker found");
			}

			var bodyBlob = bodyBlobs.MaxBy(x => x.Area);
			var bodyPixelsPerMeter = bodyBlob.Area / RsdKeySetup.Instance.body.MarkerArea;

			// Linear rescale from one range to another. For example, value 5 taken from 0..10 into
			// 100..200 gives 5*100/10+100 = 150.
			double map(double value, double from1, double to1, double from2, double to2)
			{
				return (value - from1) * (to2 - from2) / (to1 - from1) + from2;
			}

			var approximatedHeadMass = map(pixelsPerMeter, RsdKeySetup.Instance.head.MassDividerMin, RsdKeySetup.Instance.head.MassDividerMax, RsdKeySetup.Instance.head.MassMin, RsdKeySetup.Instance.head.MassMax);
			var approximatedBodyMass = map(bodyPixelsPerMeter, RsdKeySetup.Instance.body.MassDividerMin, RsdKeySetup.Instance.body.MassDividerMax, RsdKeySetup.Instance.body.MassMin, RsdKeySetup.Instance.body.MassMax);
			// The mass string puts the body mass first and the head mass second, separated by a
			// pipe.
			var processedImagePayload = new ProcessedImagePayload(ImageToPngData(bitmap.Rotate(headBlob.Orientation), SKEncodedImageFormat.Png), $"{approximatedBodyMass}|{approximatedHeadMass}");
			return await Task.FromResult(processedImagePayload);
		}
	}
}
