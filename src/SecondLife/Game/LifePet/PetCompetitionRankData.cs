using System;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using UnityEngine;
using WingjoyEventSource.Runtime.API;
using Object = UnityEngine.Object;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物比赛排名数据
    /// An entry of the pet contest's ranking: the contestant's number, name, pet and move, the score and the medal.
    /// A rival's entry is made with its score, number and move and gets a made-up owner and pet of the player's pet's
    /// species with LoadResources, which also sets up its model and the camera filming it; the player's own entry is
    /// filled in by the contest and wears the player's pet's model.
    /// </summary>
    public class PetCompetitionRankData : IComparable<PetCompetitionRankData>
    {
        public int Number;

        public string FullName;

        public string PetName;

        /// <summary>The pet's name with its breed and age.</summary>
        public string FullRankName;

        public string MoveName;

        public int Score;

        public EnumGameMedal Medal;

        /// <summary>The camera filming the entry's pet.</summary>
        public Camera Cam;

        /// <summary>A rival pet's model; null for the player's own pet.</summary>
        public GameObject Model;

        /// <summary>True for the player's own entry.</summary>
        public bool IsSelf { get; }

        /// <summary>The player's own entry.</summary>
        public PetCompetitionRankData()
        {
            IsSelf = true;
        }

        /// <summary>A rival's entry.</summary>
        public PetCompetitionRankData(int score, int number, string moveName)
        {
            Score = score;
            Number = number;
            MoveName = moveName;
        }

        /// <summary>Draws the rival's owner and a pet of a breed of the species, and sets its model at position with its camera.</summary>
        public UniTask LoadResources(Vector3 position, EnumSpecies species)
        {
            var random = App.Make<IFixedRandom>();
            var gender = random.Range(0, 2) == 0 ? EnumGender.Male : EnumGender.Female;
            FullName = DatabaseSet.GetDatabase<NameDatabase>().GetRandomFullNameWithGender(gender);
            var speciesData = DatabaseSet.GetDatabase<PetDatabase>().FindSpecies(species.ToString());
            var breed = speciesData.PetBreeds.GetRandomElement(random);
            PetName = speciesData.SpeciesNameLibrary.GetRandomElement(random);
            FullRankName = PetName + " " + breed.Name + " (" + string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Property.AgeFormat]"),
                random.Range(1, breed.LifetimeRange.x, true)) + ")";
            Model = new GameObject("ContestPet_" + Number + "_" + breed.GUID);
            Model.transform.position = position;
            var camera = new GameObject("Camera");
            camera.transform.SetParent(Model.transform, false);
            Cam = camera.AddComponent<Camera>();
            Cam.targetTexture = new RenderTexture(512, 512, 16) { name = Model.name };
            return UniTask.CompletedTask;
        }

        /// <summary>Lets the rival's camera go.</summary>
        public void ReleaseResource()
        {
            if (Cam != null)
            {
                Cam.targetTexture.Release();
                Object.Destroy(Cam.gameObject);
                Cam = null;
            }
        }

        /// <summary>The higher score first.</summary>
        public int CompareTo(PetCompetitionRankData other)
        {
            return other.Score.CompareTo(Score);
        }
    }
}
