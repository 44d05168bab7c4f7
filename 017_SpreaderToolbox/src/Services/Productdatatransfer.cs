/*
 * Turns a spread setting, a product filter entry and a machine profile into an ordered list of
 * keyed byte values for a spreader. If a field fails its check, the result instead names the first
 * field that failed. PackProductData walks the settings in a fixed order: product name, disc type,
 * application rate, calibration factor, working width, the machine-type blocks, disc speed,
 * material class, switch points, a sync token and the setting id. Each range-checked field is
 * tested against a range from Ranges before it is encoded, and the first failure stops packing.
 * TransferUInt and GetIndexInAlphabet encode single values, and GetStreugutType classifies the
 * material for key 32021.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selviria.IoM.ProductDatabase;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ConstantRanges;

namespace SpreaderToolbox.Services
{
    /// <summary>
    /// One value bound for the spreader: a target address, a ProductProperty whose Key identifies
    /// the value and whose Value holds its raw bytes, and a text label. The constructor is private,
    /// so instances come only from PackProductData and the TransferUInt helpers.
    /// </summary>
    public class ProductDataTransfer
    {
        /// <summary>
        /// Every entry except the application rate gets this address. The application rate uses 96.
        /// Both TransferUInt overloads read this field when they run, so assigning a new value
        /// changes the address of every entry packed afterwards.
        /// </summary>
        public static byte  ProductDataAddress = 0x20;
        
        /// <summary>
        /// Stores the three parts unchanged; the properties below are read-only, so an entry cannot
        /// change after it is built.
        /// </summary>
        private ProductDataTransfer(byte internalProductId, ProductProperty productProperty, string name)
        {
            this.internalProductId = internalProductId;
            this.productProperty = productProperty;
            this.name = name;
        }

        public byte internalProductId { get; }
        public ProductProperty productProperty { get; }
        public string name { get; }

        /// <summary>
        /// Returns a ProductDataPac whose isValid becomes true only on the last lines, after every
        /// check has passed. On the first failed check it returns at once with one InvalidObjects
        /// entry naming that field. Entries are appended in a fixed order, and some keys (32001,
        /// and 32007 to 32016 in the machine blocks) can appear more than once in the list.
        /// </summary>
        public static ProductDataPac PackProductData(SpreadSetting spreadSetting, AppFilterElement appFilterElement, MachineProfile machineProfile)
        {
            // transferObjects starts as an empty list and is swapped for the local list only at
            // the end, so any early return carries isValid false and an empty transfer list.
            var  productDataPac = new ProductDataPac
            {
                isValid = false,
                invalidObjects = new List<InvalidObjects>(),
                transferObjects = new List<ProductDataTransfer>()
            };
            // Collects the entries in the order they are packed; it reaches the caller only if
            // packing runs to the end.
            var productDataTransferObjects = new List<ProductDataTransfer>();
            // A null setting or a null disc stops packing here. Past this guard, spreadSetting and
            // spreadSetting.disc are dereferenced without null checks.
            if (spreadSetting?.disc == null)
            {
                productDataPac.invalidObjects.Add(new InvalidObjects
                {
                    name = "spreadSetting.disc"
                });
                return  productDataPac;
            }

            // Each boundary setting is the first entry whose type matches the string. With a null
            // list or no match the variable stays null, and that null flows into the range checks
            // and the fallback values below.
            var randstreuen = spreadSetting.boundarySpreadSettings
                ?.FirstOrDefault(x => x?.type == "randstreuen");
            var grenzstreuen = spreadSetting.boundarySpreadSettings
                ?.FirstOrDefault(x => x?.type == "grenzstreuen");
            var grenzgrabenstreuen = spreadSetting.boundarySpreadSettings
                ?.FirstOrDefault(x => x?.type == "grenzgrabenstreuen");
            
            // Keeps 0xff only if the switch below throws and the catch lets packing continue.
            var discNr = 0xff;
            
            try
            {
                // Maps the disc type string to the number sent under key 32002; for example
                // "AutoTS 10" gives 0x06. Any unlisted string, including a null type, adds an
                // invalid entry and returns.
                switch (spreadSetting.disc.type)
                {
                    case "AutoTS 1": discNr = 0x00; break;
                    case "AutoTS 2": discNr = 0x01; break;
                    case "AutoTS 3": discNr = 0x02; break;
                    case "AutoTS 10": discNr = 0x06; break;
                    case "AutoTS 20":
                    // Both spellings share 0x07.
                    case "Auto TS202": discNr = 0x07; break;
                    case "AutoTS 30": discNr = 0x08; break;
                    case "V-Set 1": discNr = 0x03; break;
                    case "V-Set 2": discNr = 0x04; break;
                    case "V-Set 3": discNr = 0x05; break;
                    default:
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "spreadSetting.disc not TS or V"
                        });
                        return  productDataPac;
                }
            }
            catch (Exception e)
            {
                // Writes the exception to the console and reports it to crash tracking, then
                // packing continues with discNr still 0xff.
                Console.WriteLine(e);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
            // Produktname
            {
                // Key 29999 carries the product name as 20 raw bytes.
                var productName = new ProductProperty
                {
                    Key = 29999,
                };

                // Appends spaces so that short names, including an empty name or the default,
                // reach the 20 characters read below; for example "Field A" becomes "Field A"
                // followed by 13 spaces, and longer names are cut to their first 20 characters.
                var productNamestring = (appFilterElement?.name ?? "mySpreader") + "                     ";
                
                // Casts each char to a byte, which keeps only its low 8 bits.
                var productNameBytes = productNamestring.ToCharArray(0, 20).Select(x => (byte) x).ToArray();
                productName.Value = productNameBytes;
                
                // Like every other entry, the name is appended in the order packed; callers see
                // the entries in exactly this sequence.
                productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress, productName, "ProductName"));
            }
            {
                // Disc-Typ
                productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress, new ProductProperty{Key = 32002, Value = BitConverter.GetBytes((uint)discNr)}, nameof(discNr)));
            }

            {
                //applicationRate
                if (!Ranges.spreadAmount.IsValid(spreadSetting.manualSliderPosition?.applicationRate))
                {
                    // The reported name is the source path with '?' removed, here
                    // "spreadSetting.manualSliderPosition.applicationRate"; every check below
                    // reports failures the same way.
                    productDataPac.invalidObjects.Add(new InvalidObjects
                    {
                         name = "spreadSetting.manualSliderPosition?.applicationRate".Replace("?","")
                    });
                    return productDataPac;
                }
                // Sent to address 96, not ProductDataAddress, as a 4-byte unsigned value with null
                // as 0. nameof yields only the last identifier, "applicationRate".
                productDataTransferObjects.Add(new ProductDataTransfer(96,
                    new ProductProperty
                    {
                        Key = 504,
                        Value = BitConverter.GetBytes((uint) (spreadSetting.manualSliderPosition?.applicationRate ?? 0))
                    }, nameof(spreadSetting.manualSliderPosition.applicationRate)));
            }
            {
                //Kalibrierungsfaktor
                if (!Ranges.calFactor.IsValid(spreadSetting.calFactor))
                {
                    productDataPac.invalidObjects.Add(new InvalidObjects
                    {
                         name = "spreadSetting.calFactor".Replace("?","")
                    });
                    return productDataPac;
                }
                // Encoded as a 4-byte float, so a null factor is sent as 1.0f.
                productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress,
                    new ProductProperty
                    {
                        Key = 32000,
                        Value = BitConverter.GetBytes((float) (spreadSetting.calFactor ?? 1))
                    }, nameof(spreadSetting.calFactor)));
            }
            {
                //workingWidth
                if (!Ranges.workingWidth.IsValid(spreadSetting.workingWidth))
                {
                    productDataPac.invalidObjects.Add(new InvalidObjects
                    {
                        name = "spreadSetting.workingWidth".Replace("?","")
                    });
                    return productDataPac;
                }
                // Key 32001 is appended again near the end of the method with the same value,
                // after the machine-specific entries.
                productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress,
                    new ProductProperty {Key = 32001, Value = BitConverter.GetBytes((float) spreadSetting.workingWidth)}, nameof(spreadSetting.workingWidth)));
            }
            // Entered when settingsMachineType is "ZATS" or "ZGTS", or machineType is "ZATS". This
            // test is independent of the "ZAV" test below, so both blocks run when machineType is
            // "ZAV" and settingsMachineType is "ZATS" or "ZGTS".
            if (machineProfile?.spreader?.settingsMachineType == "ZATS" ||
                machineProfile?.spreader?.machineType == "ZATS" ||
                machineProfile?.spreader?.settingsMachineType == "ZGTS" )
            {
                {
                    //dropPoint
                    if (!Ranges.dropPoint.IsValid(spreadSetting.normalSpreading?.dropPoint))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "spreadSetting.normalSpreading?.dropPoint".Replace("?","")
                        });
                        return productDataPac;
                    }
                    // A null drop point is sent as 20.
                    productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress,
                        new ProductProperty {Key = 32026, 
                            Value = BitConverter.GetBytes((uint) (spreadSetting.normalSpreading?.dropPoint ?? 20))}, nameof(spreadSetting.normalSpreading.dropPoint)));
                }
                {
                    //flightParameter
                    if (!Ranges.flightParameter.IsValid(spreadSetting.normalSpreading?.flightParameter))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "spreadSetting.normalSpreading?.flightParameter".Replace("?","")
                        });
                        return productDataPac;
                    }
                    // Scales by 10 and casts to int, which drops the fraction: 2.37 becomes 23.7
                    // and then 23. A null value is sent as 130.
                    productDataTransferObjects.Add(TransferUInt(
                        (int?)(spreadSetting.normalSpreading?.flightParameter * 10), 32029,130, "FlightParameter"));
                }
                { 
                    //Argusangle
                    if (!Ranges.argus.IsValid(spreadSetting.normalSpreading?.argusAngle))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "spreadSetting.normalSpreading?.argusAngle".Replace("?","")
                        });
                        return productDataPac;
                    }
                    // The angle is cast to int before encoding, and null is sent as 200.
                    productDataTransferObjects.Add(TransferUInt((int?) spreadSetting.normalSpreading?.argusAngle,32013,200, "ArgusAngle"));
                }
                // Cleared only by blade type "X". It then forces all three telescope position
                // entries below to 3, even though the type is read from the grenzstreuen setting
                // alone.
                var telescopeTypKnown = true;
                {
                    //telescopeType
                    var typeString = grenzstreuen?.tsSystem?.tsBladeType;
                    // Without a blade type, no 32003 entry is added and the flag stays true.
                    if (typeString != null)
                    {
                        try
                        {
                            uint discNr2 = 0;
                            // "A" through "D" map to 0 through 4. "X" sends 0 and clears the flag.
                            // Any other string also sends 0.
                            switch (typeString)
                            {
                                case "A": discNr2 = 0; break;
                                case "A+": discNr2 = 1; break;
                                case "B": discNr2 = 2; break;
                                case "C": discNr2 = 3; break;
                                case "D": discNr2 = 4; break;
                                case "X": telescopeTypKnown = false; break;
                            }

                            productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress, new ProductProperty
                            {
                                Key = 32003,
                                Value = BitConverter.GetBytes(discNr2)
                            }, "telescopeType"));
                        }
                        catch (Exception e)
                        {
                            // Same handling as the disc switch: the exception is logged and
                            // reported, and packing goes on without a 32003 entry.
                            Console.WriteLine(e);
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                        }
                    }
                }
                {
                    //grenzSideDiscSpeedRandStreuen
                    if (!Ranges.discSpeedBoundary.IsValid(randstreuen?.tsSystem?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "randstreuen?.tsSystem?.discSpeed".Replace("?","")
                        });
                        return productDataPac;
                    }
                    // The boundary disc speeds fall back to 600 for randstreuen and to 500 for the
                    // other two when the setting is missing.
                    productDataTransferObjects.Add(TransferUInt(randstreuen?.tsSystem?.discSpeed, 32007,600, "grenzSideDiscSpeedRandStreuen"));
                }
                {
                    //grenzSideDiscSpeedGrenzStreuen
                    if (!Ranges.discSpeedBoundary.IsValid(grenzstreuen?.tsSystem?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "grenzstreuen?.tsSystem?.discSpeed".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(grenzstreuen?.tsSystem?.discSpeed, 32008,500, "grenzSideDiscSpeedGrenzStreuen"));
                }
                {
                    //grenzSideDiscSpeedGrabenStreuen
                    if (!Ranges.discSpeedBoundary.IsValid(grenzgrabenstreuen?.tsSystem?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "grenzgrabenstreuen?.tsSystem?.discSpeed".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(grenzgrabenstreuen?.tsSystem?.discSpeed, 32009,500, "grenzSideDiscSpeedGrabenStreuen"));
                }
                {
                    //MengenRedRand
                    if (!Ranges.quantityRed.IsValid(randstreuen?.tsSystem?.quantityReduction))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "randstreuen?.tsSystem?.quantityReduction".Replace("?","")
                        });
                        return productDataPac;
                    }
                    // The randstreuen reduction falls back to 0. The grenz and graben reductions
                    // fall back to 15 and 25.
                    productDataTransferObjects.Add(TransferUInt((int?) randstreuen?.tsSystem?.quantityReduction,
                        32014,"MengenRedRand"));
                }
                {
                    //MengenRedGrenz
                    if (!Ranges.quantityRed.IsValid(grenzstreuen?.tsSystem?.quantityReduction))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "grenzstreuen?.tsSystem?.quantityReduction".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt((int?) grenzstreuen?.tsSystem?.quantityReduction,
                        32015,15,"MengenRedGrenz"));
                }
                {
                    //MengenRedGraben
                    if (!Ranges.quantityRed.IsValid(grenzgrabenstreuen?.tsSystem?.quantityReduction))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "grenzgrabenstreuen?.tsSystem?.quantityReduction".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt((int?) grenzgrabenstreuen?.tsSystem?.quantityReduction,
                        32016,25,"MengenRedGraben"));
                }
                {
                    //TelescopPosRand
                    productDataTransferObjects.Add(TransferUInt(telescopeTypKnown
                            ? randstreuen?.tsSystem?.tsBladePosition - 1
                            : 3,
                        32033, 3, "TelescopPosRand"));
                }
                {
                    //TelescopPosGrenz
                    productDataTransferObjects.Add(TransferUInt(telescopeTypKnown
                              ? grenzstreuen?.tsSystem?.tsBladePosition - 1
                              : 3,
                        32034, 3, "TelescopPosGrenz"));
                }
                {
                    //TelescopPosGraben
                    productDataTransferObjects.Add(TransferUInt(telescopeTypKnown
                              ? grenzgrabenstreuen?.tsSystem?.tsBladePosition - 1
                              : 3,
                        32035, 3, "TelescopPosGraben"));
                }
                {
                    //FeldSideDiscSpeedRandStreuen
                    if (!Ranges.discSpeed.IsValid(spreadSetting.normalSpreading?.discSpeed))
                    {
                        // The normal disc speed is checked once here and then feeds three keys.
                        // For keys 32010 and 32011, null becomes 0 through ?? before TransferUInt
                        // sees it. Key 32012 subtracts 100, so 750 becomes 650 and null becomes
                        // 100 - 100 = 0.
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "spreadSetting.normalSpreading?.discSpeed".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(spreadSetting.normalSpreading?.discSpeed ?? 0,
                        32010, 600, "FeldSideDiscSpeedRandStreuen"));
                }
                {
                    //FeldSideDiscSpeedGrenzStreuen
                    productDataTransferObjects.Add(TransferUInt(spreadSetting.normalSpreading?.discSpeed ?? 0,
                        32011, 500, "FeldSideDiscSpeedGrenzStreuen"));
                }
                {
                    //FeldSideDiscSpeedGrabenStreuen
                    productDataTransferObjects.Add(TransferUInt((int?) (spreadSetting.normalSpreading?.discSpeed ?? 100)- 100,
                        32012, 500, "FeldSideDiscSpeedGrabenStreuen"));
                }
            }

            // The ZAV block adds vane positions, and then limiter and hydro entries depending on
            // the configuration flags. The flags are checked separately, so both sets can be
            // added.
            if (machineProfile?.spreader?.machineType == "ZAV")
            {
                // Both vane positions must be present. If either is null, no 32005 entry is added
                // and neither value is range-checked.
                if (spreadSetting.normalSpreading?.vnShort != null &&  
                    spreadSetting.normalSpreading?.vnLong != null)
                {
                    if (!Ranges.vanePos.IsValid(spreadSetting.normalSpreading.vnShort))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "spreadSetting.normalSpreading.vnShort".Replace("?","")
                        });
                        return productDataPac;
                    }
                    if (!Ranges.vanePos.IsValid(spreadSetting.normalSpreading.vnLong))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                             name = "spreadSetting.normalSpreading.vnLong".Replace("?","")
                        });
                        return productDataPac;
                    }
                    // Packs the two positions as two single bytes, short first, so 12 and 30
                    // become {12, 30}.
                    productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress, new ProductProperty
                    {
                        Key = 32005, 
                        Value = new []{ (byte)spreadSetting.normalSpreading.vnShort.Value , (byte)spreadSetting.normalSpreading.vnLong.Value}
                    }, "SchaufelPositionen"));
                }
                
                // The normal disc speed is validated first because it is the fallback for the
                // three limiter disc speeds below.
                if (machineProfile?.spreader?.configuration?.limiter == true)
                {
                    if (!Ranges.discSpeed.IsValid(spreadSetting.normalSpreading?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "spreadSetting.normalSpreading?.discSpeed".Replace("?","")
                        });
                        return productDataPac;
                    }
                    
                    if (!Ranges.discSpeedBoundary.IsValid(randstreuen?.limiter?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "randstreuen?.limiter?.discSpeed".Replace("?","")
                        });
                        return productDataPac;
                    }
                    // A missing limiter speed falls back to the normal disc speed, and to 720 if
                    // that is null too. For example, a null limiter speed with a normal speed of
                    // 800 sends 800.
                    productDataTransferObjects.Add(TransferUInt(randstreuen?.limiter?.discSpeed, 32007,
                        (uint) (spreadSetting.normalSpreading?.discSpeed ?? 720), "grenzSideDiscSpeedRandStreuen"));
                    if (!Ranges.discSpeedBoundary.IsValid(grenzstreuen?.limiter?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzstreuen?.limiter?.discSpeed".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(grenzstreuen?.limiter?.discSpeed, 32008,
                        (uint) (spreadSetting.normalSpreading?.discSpeed ?? 720), "grenzSideDiscSpeedGrenzStreuen"));
                    if (!Ranges.discSpeedBoundary.IsValid(grenzgrabenstreuen?.limiter?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzgrabenstreuen?.limiter?.discSpeed".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(grenzgrabenstreuen?.limiter?.discSpeed,
                        32009, (uint) (spreadSetting.normalSpreading?.discSpeed ?? 720), "grenzSideDiscSpeedGrabenStreuen"));
                    
                    if (!Ranges.limiterHight.IsValid(randstreuen?.limiter?.limiterHeight))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "randstreuen?.limiter?.limiterHeight".Replace("?","")
                        });
                        return productDataPac;
                    }
                    // Limiter heights use the two-argument overload, so a missing height is sent
                    // as 0.
                    productDataTransferObjects.Add(TransferUInt(randstreuen?.limiter?.limiterHeight, 32018, "LimiterHeightRand"));
                    if (!Ranges.limiterHight.IsValid(grenzstreuen?.limiter?.limiterHeight))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzstreuen?.limiter?.limiterHeight".Replace("?", "")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(grenzstreuen?.limiter?.limiterHeight, 32019, "LimiterHeightGrenz"));
                    if (!Ranges.limiterHight.IsValid(grenzgrabenstreuen?.limiter?.limiterHeight))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzgrabenstreuen?.limiter?.limiterHeight".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(grenzgrabenstreuen?.limiter?.limiterHeight,
                        32020, "LimiterHeightGraben"));

                    // Sends the alphabet index of the first character of the grenzstreuen limiter
                    // position, so "C2" gives 2. A null position is sent as 0. A first character
                    // outside A to Z, after upper-casing, throws ArgumentOutOfRangeException,
                    // which this method does not catch.
                    productDataTransferObjects.Add(TransferUInt(
                        GetIndexInAlphabet(grenzstreuen?.limiter?.limiterPosition?.FirstOrDefault()), 32031, "LimiterPos"));
                    
                    if (!Ranges.quantityRed.IsValid(randstreuen?.limiter?.quantityReduction))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "randstreuen?.limiter?.quantityReduction".Replace("?", "")
                        });
                        return productDataPac;
                    }
                    // These reductions reuse keys 32014 to 32016 from the TS block, with fallbacks
                    // of 0, 40 and 60.
                    productDataTransferObjects.Add(TransferUInt((int?)randstreuen?.limiter?.quantityReduction,
                        32014,"MengenRedRand"));
                    if (!Ranges.quantityRed.IsValid(grenzstreuen?.limiter?.quantityReduction))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzstreuen?.limiter?.quantityReduction".Replace("?", "")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt((int?)grenzstreuen?.limiter?.quantityReduction,
                        32015,40,"MengenRedGrenz"));
                    if (!Ranges.quantityRed.IsValid(grenzgrabenstreuen?.limiter?.quantityReduction))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzgrabenstreuen?.limiter?.quantityReduction".Replace("?", "")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt((int?) grenzgrabenstreuen?.limiter?.quantityReduction,
                        32016, 60,"MengenRedGraben"));
                }

                // Writes the same keys as the limiter block but with fixed fallbacks: 600, 500 and
                // 500 for disc speed, and 0, 40 and 60 for reduction. When limiter and hydro are
                // both set, these entries follow the limiter's in the list.
                if (machineProfile?.spreader?.configuration?.hydro == true)
                {
                    if (!Ranges.discSpeed.IsValid(spreadSetting.normalSpreading?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "spreadSetting.normalSpreading?.discSpeed".Replace("?", "")
                        });
                        return productDataPac;
                    }
                    if (!Ranges.discSpeedBoundary.IsValid(randstreuen?.hydro?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "randstreuen?.hydro?.discSpeed".Replace("?", "")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(randstreuen?.hydro?.discSpeed, 32007, 600, "grenzSideDiscSpeedRandStreuen"));
                    if (!Ranges.discSpeedBoundary.IsValid(grenzstreuen?.hydro?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzstreuen?.hydro?.discSpeed".Replace("?", "")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(grenzstreuen?.hydro?.discSpeed, 32008, 500, "grenzSideDiscSpeedGrenzStreuen"));
                    if (!Ranges.discSpeedBoundary.IsValid(grenzgrabenstreuen?.hydro?.discSpeed))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzgrabenstreuen?.hydro?.discSpeed".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt(grenzgrabenstreuen?.hydro?.discSpeed,
                        32009, 500, "grenzSideDiscSpeedGrabenStreuen"));
                    
                    if (!Ranges.quantityRed.IsValid(randstreuen?.hydro?.quantityReduction))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "randstreuen?.hydro?.quantityReduction".Replace("?", "")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt((int?)randstreuen?.hydro?.quantityReduction,
                        32014,"MengenRedRand"));
                    if (!Ranges.quantityRed.IsValid(grenzstreuen?.hydro?.quantityReduction))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzstreuen?.hydro?.quantityReduction".Replace("?", "")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt((int?)grenzstreuen?.hydro?.quantityReduction,
                        32015,40,"MengenRedGrenz"));
                    if (!Ranges.quantityRed.IsValid(grenzgrabenstreuen?.hydro?.quantityReduction))
                    {
                        productDataPac.invalidObjects.Add(new InvalidObjects
                        {
                            name = "grenzgrabenstreuen?.hydro?.quantityReduction".Replace("?","")
                        });
                        return productDataPac;
                    }
                    productDataTransferObjects.Add(TransferUInt((int?)grenzgrabenstreuen?.hydro?.quantityReduction,
                        32016,60,"MengenRedGraben"));
                }
            }

            
            {
                //discSpeed
                if (!Ranges.discSpeed.IsValid(spreadSetting.normalSpreading?.discSpeed))
                {
                    productDataPac.invalidObjects.Add(new InvalidObjects
                    {
                        name = "spreadSetting.normalSpreading?.discSpeed".Replace("?","")
                    });
                    return productDataPac;
                }
                // Checked and sent for every machine type as key 32006, with null sent as 600.
                productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress, new ProductProperty
                {
                    Key = 32006,
                    Value = BitConverter.GetBytes((uint) (spreadSetting.normalSpreading?.discSpeed ?? 600))
                }, "discSpeed"));
            }
            {
                //workingWidth2
                if (!Ranges.workingWidth.IsValid(spreadSetting.workingWidth))
                {
                    productDataPac.invalidObjects.Add(new InvalidObjects
                    {
                        name = "spreadSetting.workingWidth".Replace("?","")
                    });
                    return productDataPac;
                }
                // Appends a second 32001 entry with the same float as the first; the range check
                // here repeats the earlier one.
                productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress,
                    new ProductProperty
                    {
                        Key = 32001,
                        Value = BitConverter.GetBytes((float) spreadSetting.workingWidth)
                    }, nameof(spreadSetting.workingWidth)));
            }

            {
                // Sonderstreugutart
                var spezialGranulatOrSeed = GetStreugutType(appFilterElement);
                
                // Material class mapping: granulat is 1, seed is 2, and normal or any other value
                // is 0.
                uint productgranulatnr = 0;
                switch (spezialGranulatOrSeed)
                {
                    case StreugutType.Granulat:
                        productgranulatnr = 1;
                        break;
                    case StreugutType.Seed:
                        productgranulatnr = 2;
                        break;
                    case StreugutType.Normal:
                    default:
                        break;
                }

                // The class goes out under key 32021 using the overload whose null fallback is 0.
                productDataTransferObjects.Add(TransferUInt((int) productgranulatnr, 32021,"SonderStreugut"));
            }
            {
                //switchOffPoint
                if (!Ranges.switchPoints.IsValid(spreadSetting.normalSpreading?.switchOffPoint))
                {
                    productDataPac.invalidObjects.Add(new InvalidObjects
                    {
                        name = "spreadSetting.normalSpreading?.switchOffPoint".Replace("?","")

                    });
                    return productDataPac;
                }
                // Scaled by 10 and encoded as a signed 4-byte int, not a uint: 12.5 becomes 125. A
                // null switch-off point is sent as 0.
                productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress,
                    new ProductProperty
                    {
                        Key = 32022, 
                        Value = BitConverter.GetBytes((int) (spreadSetting.normalSpreading?.switchOffPoint * 10 ??0))
                    }, nameof(spreadSetting.normalSpreading.switchOffPoint)));
            }
            {
                //switchOnPoint
                if (!Ranges.switchPoints.IsValid(spreadSetting.normalSpreading?.switchOnPoint))
                {
                    productDataPac.invalidObjects.Add(new InvalidObjects
                    {
                        name = "spreadSetting.normalSpreading?.switchOnPoint".Replace("?","")
                    });
                    return productDataPac;
                }
                // Same encoding as the switch-off point, but a null switch-on point is sent as
                // 150.
                productDataTransferObjects.Add(new ProductDataTransfer(ProductDataAddress,
                    new ProductProperty
                    {
                        Key = 32023, 
                        Value = BitConverter.GetBytes((int) (spreadSetting.normalSpreading?.switchOnPoint * 10 ?? 150))
                    }, nameof(spreadSetting.normalSpreading.switchOnPoint)));
            }
            
            {
                //Timestamp
                var bleToken = (uint) (DateTime.UtcNow - new DateTime(2020, 1, 1)).TotalSeconds;
                // The token is the whole seconds elapsed since the fixed reference date, truncated
                // toward zero. The uint-to-int cast here and the int-to-uint cast in TransferUInt
                // leave the bits unchanged, and the value differs between packs made in different
                // seconds.
                productDataTransferObjects.Add(TransferUInt((int) (bleToken), 32048, "GetBleSyncToken"));
            }

            {
                //SpreadSettingId
                productDataTransferObjects.Add(TransferUInt(spreadSetting.spreadSettingId, 32049, "SpreadSettingId"));
            }

            // Reached only when no check has failed. The spread setting id was sent just above,
            // with null sent as 0.
            productDataPac.transferObjects = productDataTransferObjects;
            productDataPac.isValid = true;
            return  productDataPac;
        }

        /// <summary>
        /// A null value is sent as nullVal, and any other value is reinterpreted as uint. Both are
        /// written as 4 bytes in BitConverter's byte order. For example, a null value with nullVal
        /// 600 gives the bytes of 600u. Each entry goes to the current ProductDataAddress.
        /// </summary>
        private static ProductDataTransfer TransferUInt(int? val, ushort id, uint nullVal, string name)
        {
            return new ProductDataTransfer(ProductDataAddress, new ProductProperty(){
                Key = id,
                Value = BitConverter.GetBytes(val == null ? nullVal : (uint) val.Value)
            }, name);
        }
        
        /// <summary>
        /// Same as the overload above with a null fallback of 0.
        /// </summary>
        private static ProductDataTransfer TransferUInt(int? val, ushort id, string name)
        {
            return TransferUInt(val, id, 0, name);
        }
        
        /// <summary>
        /// Returns the 0-based position of a letter in A to Z, ignoring case, so 'c' and 'C' both
        /// give 2. A null input returns null, which callers turn into their fallback. Any other
        /// character throws ArgumentOutOfRangeException.
        /// </summary>
        private static int? GetIndexInAlphabet(char? value)
        {
            if (value == null)
                return null;
            
            // Ensure char is upper case
            var characterUpper = char.ToUpper(value.Value);

            // Latin capital letters range from A-Z
            if (characterUpper < 65 || characterUpper > 90)
                throw new ArgumentOutOfRangeException(nameof(value), "This method only accepts standard Latin characters.");
            
            // Subtract 65 (every uppercase Latin letter distance from starting point).
            return (int) (characterUpper - 65);
        }

        /// <summary>
        /// The checks run in order and the first match wins: no material type gives Normal, the
        /// exact type "schneckenkorn" gives Granulat, a type containing "saatgut" with kdMittel
        /// below 2.5 gives Granulat, a null massAma gives Normal, and massAma below 3 gives Seed.
        /// For example, type "saatgut" with kdMittel 3 and massAma 2 gives Seed.
        /// </summary>
        public static StreugutType GetStreugutType(AppFilterElement material)
        {
            if (string.IsNullOrEmpty(material?.materialType)) return StreugutType.Normal;
            if (material.materialType.Equals("schneckenkorn")) return StreugutType.Granulat;
            // Uses Contains, not Equals, so any type string that includes "saatgut" qualifies, and
            // the comparison is case-sensitive.
            if (material.materialType.Contains("saatgut") && material.kdMittel < 2.5) return StreugutType.Granulat;
            if (material?.massAma == null)  return StreugutType.Normal;
            if (material.massAma < 3) return StreugutType.Seed;
            return StreugutType.Normal;
        }
    }
}
