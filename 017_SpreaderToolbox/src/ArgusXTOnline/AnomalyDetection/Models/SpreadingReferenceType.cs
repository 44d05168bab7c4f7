/*
 * Kinds of source that a spreading reference can come from.
 */
namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Models;

public enum SpreadingReferenceType
{
    InitialDiaryReference,
    
    MobileTestRig,
    
    EasyCheck
}
