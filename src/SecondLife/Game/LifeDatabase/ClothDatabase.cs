/*
 * Reads the cuts (Models) and outfits (Suits) from JSON, then OnDeserialized builds the
 * per-gender, per-stage lookup dictionaries from them. Those dictionaries are filled only in that
 * step, so the lookups below depend on it having run. Shop clothes take their component counts
 * from a cut and start every component at variant 0. GetVersionIcon goes back to the dictionaries
 * to find the matching jacket or body skin by cut and version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeCloth;
using UnityEngine.AddressableAssets;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 服装数据库
    /// The clothes table (Data/ClothDatabase.json): the cuts of outfit and the outfits of each gender and life stage.
    /// Read, it lays them out as the shop and the dressing room use them: per gender and stage, the jackets, trousers
    /// and shoes of each outfit (a part's textures named Cloth_{gender}_{stage}_{cut}_{version}_{component}_{variant},
    /// their icons ClothIcon_…), the one-pieces, and the cuts.
    /// </summary>
    public class ClothDatabase
    {
        /// <summary>The part of an outfit a row of the dressing room changes.</summary>
        public enum ShowClothType
        {
            Jacket,
            Pant,
            Shoe,
            BodySkin,
        }

        /// <summary>
        /// A suit's ModelIndex is a position in this list, so reordering the cuts changes which cut
        /// every suit and every saved ClothData points to.
        /// </summary>
        public List<ClothModel> Models = new List<ClothModel>();

        public List<ClothSuit> Suits = new List<ClothSuit>();

        /// <summary>
        /// Keyed only by stages that at least one suit lists. Both genders get an entry for each
        /// such stage, as an empty list when the gender has no suit there.
        /// </summary>
        public Dictionary<EnumLifeStage, List<LifeClothBase>> MaleJacketResources { get; } = new Dictionary<EnumLifeStage, List<LifeClothBase>>();

        public Dictionary<EnumLifeStage, List<LifeClothBase>> FemaleJacketResources { get; } = new Dictionary<EnumLifeStage, List<LifeClothBase>>();

        public Dictionary<EnumLifeStage, List<LifeClothBase>> MalePantResources { get; } = new Dictionary<EnumLifeStage, List<LifeClothBase>>();

        public Dictionary<EnumLifeStage, List<LifeClothBase>> FemalePantResources { get; } = new Dictionary<EnumLifeStage, List<LifeClothBase>>();

        public Dictionary<EnumLifeStage, List<LifeClothBase>> MaleShoeResources { get; } = new Dictionary<EnumLifeStage, List<LifeClothBase>>();

        public Dictionary<EnumLifeStage, List<LifeClothBase>> FemaleShoeResources { get; } = new Dictionary<EnumLifeStage, List<LifeClothBase>>();

        public Dictionary<EnumLifeStage, List<LifeBodyCloth>> MaleBodySkinResources { get; } = new Dictionary<EnumLifeStage, List<LifeBodyCloth>>();

        public Dictionary<EnumLifeStage, List<LifeBodyCloth>> FemaleBodySkinResources { get; } = new Dictionary<EnumLifeStage, List<LifeBodyCloth>>();

        /// <summary>
        /// Every stage maps to the same Models list, not to a per-stage copy.
        /// </summary>
        public Dictionary<EnumLifeStage, List<ClothModel>> MaleModelResources { get; } = new Dictionary<EnumLifeStage, List<ClothModel>>();

        public Dictionary<EnumLifeStage, List<ClothModel>> FemaleModelResources { get; } = new Dictionary<EnumLifeStage, List<ClothModel>>();

        /// <summary>New clothes of the outfit (cut and version; a negative cut is a one-piece), every component in its first variant.</summary>
        public LifePlayer.ClothData GetClothDataForClothShopByModelAndVersion(EnumLifeStage stage, EnumGender gender, int modelIndex = 0, int version = 0)
        {
            // A negative cut (one-piece) borrows cut 0's component counts. An empty Models list
            // throws here.
            var model = Models[Math.Max(modelIndex, 0)];
            // Each index list is all zeros, one per component. For a cut with three jacket
            // components, JacketIndexs is [0, 0, 0], the first variant of each.
            return new LifePlayer.ClothData
            {
                Gender = gender,
                LifeStage = stage,
                ModelIndex = modelIndex,
                Version = version,
                JacketIndexs = new List<int>(new int[model.JacketComponents.Count]),
                PantIndexs = new List<int>(new int[model.PantComponents.Count]),
                ShoeIndexs = new List<int>(new int[model.ShoeComponents.Count]),
            };
        }

        /// <summary>Everyday clothes of the gender and stage, one of its everyday outfits (TimeType None) drawn with the world's fixed random.</summary>
        public LifePlayer.ClothData GetRandomDefaultCloth(EnumLifeStage stage, EnumGender gender)
        {
            // Only everyday suits (TimeType None) of the gender that list the stage qualify.
            var suits = Suits.FindAll(s => s.Gender == gender && s.Stages.Contains(stage) && s.TimeType == EnumClothTimeType.None);
            // Indexing an empty list throws, so at least one such suit must exist for each gender
            // and stage this is called with.
            var suit = suits[App.Make<IFixedRandom>().Range(0, suits.Count)];
            return GetClothDataForClothShopByModelAndVersion(stage, gender, suit.ModelIndex, suit.Version);
        }

        /// <summary>The icon of the outfit the clothes are of.</summary>
        public AssetReferenceSprite GetVersionIcon(LifePlayer.ClothData cloth)
        {
            // Body skins are found by version alone, since a one-piece's cut is negative.
            if (cloth.ModelIndex < 0)
            {
                var skins = cloth.Gender == EnumGender.Female ? FemaleBodySkinResources : MaleBodySkinResources;
                // A missing stage key throws, and a version with no body skin makes Find return
                // null, so reading VersionIcon then fails.
                return skins[cloth.LifeStage].Find(b => b.Version == cloth.Version).VersionIcon;
            }
            var jackets = cloth.Gender == EnumGender.Female ? FemaleJacketResources : MaleJacketResources;
            // The cast holds because OnDeserialized puts only LifeJacket instances into the jacket
            // lists.
            return ((LifeJacket)jackets[cloth.LifeStage].Find(c => c.ModelIndex == cloth.ModelIndex && c.Version == cloth.Version)).VersionIcon;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Stages are gathered from the suits themselves, so a stage no suit lists gets no
            // dictionary entry at all.
            foreach (EnumLifeStage stage in Suits.SelectMany(s => s.Stages).Distinct().OrderBy(s => s))
            {
                foreach (var gender in new[] { EnumGender.Male, EnumGender.Female })
                {
                    bool male = gender == EnumGender.Male;
                    var jackets = new List<LifeClothBase>();
                    var pants = new List<LifeClothBase>();
                    var shoes = new List<LifeClothBase>();
                    var skins = new List<LifeBodyCloth>();
                    foreach (var suit in Suits.Where(s => s.Gender == gender && s.Stages.Contains(stage)))
                    {
                        // For a male suit of cut 2, version 1, the name is "Male_{stage}_2_1", the
                        // shared stem of its texture and icon addresses.
                        string name = $"{gender}_{stage}_{suit.ModelIndex}_{suit.Version}";
                        // Body skins need suit.Variants to hold BodySkinKey; the indexer below
                        // throws otherwise.
                        if (suit.IsBodySkin)
                        {
                            skins.Add(new LifeBodyCloth
                            {
                                Version = suit.Version,
                                VersionIcon = new AssetReferenceSprite("ClothIcon_" + name),
                                ClothIconTextures = Variants("ClothIcon_" + name, ClothSuit.BodySkinKey, suit.Variants[ClothSuit.BodySkinKey]),
                            });
                            continue;
                        }
                        // A non-skin suit's ModelIndex must be a valid index into Models.
                        var model = Models[suit.ModelIndex];
                        var jacket = new LifeJacket { VersionIcon = new AssetReferenceSprite("ClothIcon_" + name) };
                        // Jacket, trousers and shoes of one suit are added together, so the three
                        // lists stay aligned entry by entry.
                        jackets.Add(FillPart(jacket, suit, name, model.JacketComponents));
                        pants.Add(FillPart(new LifeClothBase(), suit, name, model.PantComponents));
                        shoes.Add(FillPart(new LifeClothBase(), suit, name, model.ShoeComponents));
                    }
                    (male ? MaleJacketResources : FemaleJacketResources)[stage] = jackets;
                    (male ? MalePantResources : FemalePantResources)[stage] = pants;
                    (male ? MaleShoeResources : FemaleShoeResources)[stage] = shoes;
                    (male ? MaleBodySkinResources : FemaleBodySkinResources)[stage] = skins;
                    (male ? MaleModelResources : FemaleModelResources)[stage] = Models;
                }
            }
        }

        private static LifeClothBase FillPart(LifeClothBase part, ClothSuit suit, string name, List<string> components)
        {
            part.ModelIndex = suit.ModelIndex;
            part.Version = suit.Version;
            foreach (var component in components)
            {
                // A component missing from suit.Variants defaults to one variant.
                int count = suit.Variants.TryGetValue(component, out var n) ? n : 1;
                // Textures and icons use the same count, so their lists have equal length per
                // component.
                part.ClothTextures[component] = Variants("Cloth_" + name, component, count);
                part.ClothIconTextures[component] = Variants("ClothIcon_" + name, component, count);
            }
            return part;
        }

        private static List<AssetReferenceTexture2D> Variants(string prefix, string component, int count)
        {
            // With count 3, the addresses end in _{component}_0, _1 and _2. A count of 0 gives an
            // empty list.
            return Enumerable.Range(0, count).Select(i => new AssetReferenceTexture2D($"{prefix}_{component}_{i}")).ToList();
        }
    }
}
