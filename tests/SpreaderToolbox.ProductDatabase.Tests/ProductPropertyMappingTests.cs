using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings;
using BoundarySpreadSetting = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.BoundarySpreadSetting;

namespace SpreaderToolbox.ProductDatabase.Tests;

public class ProductPropertyMappingTests
{
    /// <summary>Only builds products, as the mapping asks of the service; nothing is sent.</summary>
    private sealed class BuildingOnlyService : IProductDatabaseService
    {
        public ProductBuilder CreateProductBuilder(byte productId, ProductStatus status) => new(productId, status);
        public Task<IDatabaseIndex> ReadIndex(CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<IDatabaseIndex> ReadIndex(byte id, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<IProduct> GetProduct(byte productId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task SetProduct(IProduct product, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task ActivateProduct(byte productId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task DeleteProduct(byte productId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<ReadOnlyMemory<byte>> GetProductProperty(byte productId, ushort keyId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    }

    /// <summary>
    /// Shared by all tests; reading back goes through the static Map and needs no instance.
    /// </summary>
    private static readonly ProductPropertyMapping Mapping = new(new BuildingOnlyService(), null!);

    /// <summary>
    /// The diary supplies the machine type, the hydro flag and the material name that the mapping
    /// reads.
    /// </summary>
    private static Diary NewDiary(string machineType, bool hydro, SpreadSetting spreadSetting) => new()
    {
        id = "64f0c0ffee0000000000beef",
        machineProfile = new MachineProfile { spreader = new Spreader { settingsMachineType = machineType, configuration = new MachineConfiguration { hydro = hydro } } },
        materialFavorite = new MaterialFavorite { appFilterElement = new AppFilterElement { name = "KAS 27 % N" } },
        initialSpreadSetting = spreadSetting,
    };

    [Theory]
    [InlineData("ZATS", false)]
    [InlineData("ZAV", true)]
    public void ASpreadSettingMapsToPropertiesAndBack(string machineType, bool hydro)
    {
        var grenz = new BoundarySpreadSetting { type = "grenzstreuen" };
        // Hydro machines keep the boundary values under hydro, the others under tsSystem.
        if (hydro) grenz.hydro = new Hydro { discSpeed = 550, quantityReduction = 30 };
        else grenz.tsSystem = new TsSystem { discSpeed = 550, quantityReduction = 30 };
        var setting = new SpreadSetting
        {
            disc = new Disc { type = "AutoTS 2" },
            workingWidth = 24,
            calFactor = 1.05,
            normalSpreading = new NormalSpreading { discSpeed = 720, dropPoint = 25, switchOnPoint = 12.5 },
            boundarySpreadSettings = new List<BoundarySpreadSetting> { grenz },
        };

        var products = Mapping.Map(new MappingInput(NewDiary(machineType, hydro, setting)), ProductPropertyMapping.DEFAULT_FERTILIZER_PRODUCTID);

        // The default fertilizer product id is 32.
        Assert.Equal(32, products.Primary.Id);
        Assert.True(products.TryGetProperty(ProductPropertyKeys.GRENZSTREUEN_DISCSPEED.Key, out _));
        // The drop point is written only for non-hydro machines, which is why it reads back as
        // null for ZAV.
        Assert.Equal(!hydro, products.TryGetProperty(ProductPropertyKeys.SPREADING_DROPPOINT.Key, out _));

        // The read-back target starts blank apart from a Disc, whose type the mapping fills in.
        var back = new SpreadSetting { disc = new Disc() };
        var diary = NewDiary(machineType, hydro, back);
        // The material is cleared so that its name can only come from the product.
        diary.materialFavorite!.appFilterElement = null;
        // The machine may answer with the properties in any order.
        var reversed = new ProductBuilder(32, ProductStatus.ACTIVE);
        // The properties are added in reverse so the read-back cannot depend on their order.
        foreach (var property in products.Primary.Properties.Reverse()) reversed.AddProperty(property.Key, property.Value);
        ProductPropertyMapping.Map(new MappingInput(diary), reversed.Build());

        Assert.Equal("AutoTS 2", back.disc.type);
        Assert.Equal(24, back.workingWidth);
        Assert.Equal(1.05, back.calFactor!.Value, 5);
        Assert.Equal(720, back.normalSpreading.discSpeed);
        Assert.Equal(12.5, back.normalSpreading.switchOnPoint);
        Assert.Equal("KAS 27 % N", diary.materialFavorite.appFilterElement!.name);
        var grenzBack = back.boundarySpreadSettings.Single(b => b.type == "grenzstreuen");
        Assert.Equal(550, hydro ? grenzBack.hydro.discSpeed : grenzBack.tsSystem.discSpeed);
        Assert.Equal(30, hydro ? grenzBack.hydro.quantityReduction : grenzBack.tsSystem.quantityReduction);
        Assert.Equal(hydro ? null : 25, back.normalSpreading.dropPoint);
    }

    [Fact]
    public void AValueOutsideItsRangeIsRefused()
    {
        // A disc speed of 1500 lies outside the range the disc speed property accepts.
        var setting = new SpreadSetting { disc = new Disc(), normalSpreading = new NormalSpreading { discSpeed = 1500 } };

        var exception = Assert.Throws<InvalidPropertyException>(() => Mapping.Map(new MappingInput(NewDiary("ZAV", true, setting)), 32));

        // The exception names the offending key by its constant's name.
        Assert.Equal(nameof(ProductPropertyKeys.NORMSTREUEN_DISCSPEED), exception.Name);
    }

    [Fact]
    public void VanePositionsOfAZavSpreaderMapToPropertiesAndBack()
    {
        // A ZAV without hydro, with vane positions 40 and 60.
        var setting = new SpreadSetting { disc = new Disc(), workingWidth = 24, normalSpreading = new NormalSpreading { discSpeed = 720, vnShort = 40, vnLong = 60 } };

        var products = Mapping.Map(new MappingInput(NewDiary("ZAV", false, setting)), 32);

        // The vane mapping applies to a setting that has vane positions, as the diary's last one does.
        var back = new SpreadSetting { disc = new Disc(), normalSpreading = new NormalSpreading { vnShort = 0, vnLong = 0 } };
        ProductPropertyMapping.Map(new MappingInput(NewDiary("ZAV", false, back)), products.Primary);
        Assert.Equal((40d, 60d), (back.normalSpreading.vnShort, back.normalSpreading.vnLong));
    }
}
