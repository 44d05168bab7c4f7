/*
 * Runs a 256×256 RGB segmentation model. The constructor makes sure the shared model buffer is
 * loaded and opens a session on it. Classify scales the bytes into a float tensor, runs it and
 * returns the named output flattened to an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using ValteRel.Loader;

namespace ValteRel.Classifier;

public class OnnxClassifier
{
    private const int DIM_BATCH_SIZE = 1;
    private const int DIM_NUMBER_OF_CHANNELS = 3;
    private const string MODEL_INPUT_NAME = "input_1";
    private const string MODEL_OUTPUT_NAME = "conv2d_27";
    private const int IMAGE_SIZE_X = 256;
    private const int IMAGE_SIZE_Y = 256;
    private const int IMAGE_BYTES_PER_PIXEL = 3;

    private readonly InferenceSession session;

    public OnnxClassifier()
    {
        if (!OnnxModelLoader.IsInitialized)
        {
            OnnxModelLoader.LoadModel();
        }

        session = new InferenceSession(OnnxModelLoader.ModelBuffer);
    }

    public float[] Classify(byte[] buffer)
    {
        // Holds 256*256*3 = 196608 floats. A shorter input leaves the tail at zero; a longer one
        // throws IndexOutOfRangeException.
        var floatBuffer = new float[256 * 256 * 3];

        for (var i = 0; i < buffer.Length; i++)
        {
            // Maps each byte into 0..1, so 255 becomes 1.0 and 51 becomes 0.2.
            floatBuffer[i] = buffer[i] / 255f;
        }

        var tensor = new DenseTensor<float>(floatBuffer, new[] { 1, 256, 256, 3 });

        var inputs = new List<NamedOnnxValue>
        {
            NamedOnnxValue.CreateFromTensor(MODEL_INPUT_NAME, tensor)
        };

        using var results = session.Run(inputs);

        var result = results
            .FirstOrDefault(x =>
                x.Name == MODEL_OUTPUT_NAME);

        if (result == null)
        {
            throw new NullReferenceException("The output of interpretation was null");
        }

        return result.AsTensor<float>().ToArray();
    }
}
