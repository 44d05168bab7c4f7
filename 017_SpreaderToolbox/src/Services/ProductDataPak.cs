/*
 * Plain data holders with no logic. ProductDataPac groups a list of ProductDataTransfer objects, a
 * list of InvalidObjects entries that carry only a name, and a validity flag that none of the code
 * shown here computes.
 */
using System;
using System.Collections.Generic;
using Selviria.IoM.ProductDatabase;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using MongoDB.Bson;
using Newtonsoft.Json;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models;
using SpreaderToolbox.Models.Intern;

namespace SpreaderToolbox.Services
{
    public class InvalidObjects
    {
        public String name { get; set; }
    }

    public class ProductDataPac
    {
        public List<ProductDataTransfer> transferObjects { get; set; }
        public List<InvalidObjects> invalidObjects { get; set; }
        /// <summary>
        /// isValid is set on its own and is not derived from whether invalidObjects is empty.
        /// </summary>
        public bool isValid { get; set; }
    }
}
