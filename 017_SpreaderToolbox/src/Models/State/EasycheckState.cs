/*
 * Bindable state for a check that records coverage values per mat position and per image
 * algorithm. The caller sets the current row, column and image guids, and UpdateCoverage then
 * stores or overwrites a value for that cell and algorithm. ProcessKitValues turns the stored
 * values into test-kit entries with a distance derived from the working width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Prism.Mvvm;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using ValteRel.Models;
using ImagePayload = ValteRel.Models.ImagePayload;

namespace SpreaderToolbox.Models.State
{
    public class EasycheckState : BindableBase
    {
        public EasycheckState()
        {
            // This is the only assignment to _mattCoverage, so the dictionary exists for the
            // object's whole lifetime.
            _mattCoverage = new Dictionary<MattPosition, double?>();
        }


        private Dictionary<MattPosition, double?> _mattCoverage;

        public Dictionary<MattPosition, double?> mattCoverage => _mattCoverage;
        
        private ImagePayload _payload;
        private int _row;
        private int _col;
        private string _guidOrig;
        private string _guidProc;

        public ImagePayload payload
        {
            get => _payload;
            set => SetProperty(ref _payload, value);
        }

        public int row
        {
            get => _row;
            set => SetProperty(ref _row, value);
        }

        public int col
        {
            get => _col;
            set => SetProperty(ref _col, value);
        }

        public string guidOrig
        {
            get => _guidOrig; 
            set => SetProperty(ref _guidOrig, value);
        }
        public string guidProc
        {
            get => _guidProc;
            set => SetProperty(ref _guidProc, value);
        }

        /// <summary>
        /// Uses the current row, col, guidOrig and guidProc, so set those first. An existing entry
        /// is matched by row, column and algorithm. Only its value is replaced, and the guids
        /// stored in its key stay unchanged.
        /// </summary>
        public void UpdateCoverage(KeyValuePair<EasyCheckEnum.ImageAlg, double?> coverage)
        {
            if (CheckIfCoverageExists(row, col, coverage.Key))
            {
                // The lookup compares fields instead of relying on how the dictionary compares
                // keys. This finds the same entry that CheckIfCoverageExists found.
                var h = mattCoverage?.Keys
                    .Where(m => m?.col == col && m.row == row &&  m?.processongImageAlg == coverage.Key).First();
                if (mattCoverage != null && h != null)
                {
                    mattCoverage[h] = coverage.Value;
                }
            }
            else
            {
                // A new key captures the current guids. A later update for the same cell and
                // algorithm keeps them.
                mattCoverage?.Add(new MattPosition
                {
                    col = col,
                    row = row,
                    processongImageAlg = coverage.Key,
                    guIdPicOrig = guidOrig,
                    guIdPicProc = guidProc
                }, coverage.Value);
            }
        }

        /// <summary>
        /// Emits one entry per stored key that has a non-null value. Entries whose coverage is null
        /// are skipped.
        /// </summary>
        public List<MobileTestKitValues> ProcessKitValues(double ww)
        {
            var easyChekItems = new List<MobileTestKitValues>();

            if (mattCoverage != null)
                foreach (var item in mattCoverage)
                {
                    // The raw distance is ww times the column. A result below 0.1 in magnitude is
                    // kept as is, and anything larger is divided by 6. For example, ww 24 and col
                    // 2 give 48 and then 8, while col 0 gives 0.
                    var distance = ww * item.Key.col;
                    if (item.Key != null && item.Value != null)
                        easyChekItems.Add(new MobileTestKitValues
                        {
                            col = item.Key.col,
                            row = item.Key.row,
                            guidOriginal = item.Key.guIdPicOrig,
                            guidPorcessed = item.Key.guIdPicProc,
                            distance = Math.Abs(distance) < 0.1d ? distance : distance / 6d,
                            value = item.Value.Value
                        });
                }

            return easyChekItems;
        }

        #region private methods
        /// <summary>
        /// Returns true if any key matches the row, column and algorithm, and false when there is
        /// no dictionary.
        /// </summary>
        private bool CheckIfCoverageExists(int rowP, int colP, EasyCheckEnum.ImageAlg alg)
        {
            return mattCoverage?.Keys
                .Any(key => key != null && key.row == rowP && key.col == colP && key.processongImageAlg == alg) ?? false;
        }
        #endregion
    }
}
