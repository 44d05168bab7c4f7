/*
 * Kinds of spreading reference. The members get implicit values 0, 1 and 2 in declaration order.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies.Anomaly
{
    public enum SpreadingReferenceType
    {
        InitialDiaryReference,
        MobileTestRig,
        EasyCheck
    }
}
