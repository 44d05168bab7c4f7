/*
 * A class whose only member is the nested ImageAlg enum, which has two values.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;

public class EasyCheckEnum {

    public enum ImageAlg {
        CvProc,
        MlProc
    }
  
}
