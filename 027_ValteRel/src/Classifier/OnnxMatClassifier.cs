/*
 * Runs a second ONNX model on 240×135 RGB input. The constructor makes sure this model's own
 * loader holds the buffer and opens a session. Classify wraps the bytes as a float tensor, runs it
 * and returns the output named dense as a flat array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using ValteRel.Loader;

namespace ValteRel.Classifier;

public class OnnxMatClassifier
{
    private const int DIM_BATCH_SIZE = 1;
    private const int DIM_NUMBER_OF_CHANNELS = 3;
    private const string MODEL_INPUT_NAME = "input_1";
    private const string MODEL_OUTPUT_NAME = "dense";
    private const int IMAGE_SIZE_X = 240;
    private const int IMAGE_SIZE_Y = 135;
    private const int IMAGE_BYTES_PER_PIXEL = 3;

    private readonly InferenceSession session;

    public OnnxMatClassifier()
    {
        if (!OnnxMatModelLoader.IsInitialized)
        {
            OnnxMatModelLoader.LoadModel();
        }

        session = new InferenceSession(OnnxMatModelLoader.ModelBuffer);
    }

    public float[] Classify(byte[] buffer)
    {
        var floatBuffer = new float[IMAGE_SIZE_X * IMAGE_SIZE_Y * 3];

        // Convert image to float array
        for (var i = 0; i < buffer.Length; i++)
        {
            // Bytes are copied as raw 0..255 floats without scaling, unlike the 256×256
            // classifier, so a byte 255 stays 255.0.
            floatBuffer[i] = buffer[i];
        }

        // The shape lists 240 before 135; its product, 240*135*3 = 97200, equals the buffer
        // length.
        var tensor = new DenseTensor<float>(floatBuffer, new[] { 1, IMAGE_SIZE_X, IMAGE_SIZE_Y, 3 });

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
