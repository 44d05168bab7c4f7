/*
 * Loads the assembly's embedded classifier ONNX resource into ModelBuffer, and sets IsInitialized
 * only after the copy succeeds. A missing resource throws NullReferenceException. Repeated calls
 * reload and replace the buffer.
 */
using System;
using System.IO;
using System.Reflection;

namespace ValteRel.Loader {
    public static class OnnxModelLoader {
        public static byte[] ModelBuffer { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void LoadModel() {
            var assembly = Assembly.GetExecutingAssembly();

            using(var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.id138.onnx")) {
                if(stream == null) {
                    throw new NullReferenceException("Model couldn't be loaded into stream");
                }
                using(var memoryStream = new MemoryStream()) {
                    stream.CopyTo(memoryStream);
                    ModelBuffer = memoryStream.ToArray();
                    IsInitialized = true;
                }
            }
        }
    }
}
