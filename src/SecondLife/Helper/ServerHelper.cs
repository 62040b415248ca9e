using System;
using System.Collections.Generic;
using System.Globalization;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.Game.LifeDeathReview;
using UnityEngine;
using UnityEngine.Networking;

namespace SecondLife.Helper
{
    /// <summary>
    /// 服务器助手
    /// The game's online server: the lives' records uploaded to the leaderboards, the boards and a record's details.
    /// The server is the one the setting HOTFIX_SERVER_URL points at; when it can't be reached, a board comes back
    /// empty and details come back null.
    /// </summary>
    public static class ServerHelper
    {
        /// <summary>The setting that holds the server's address.</summary>
        public const string ServerUrlSetting = "HOTFIX_SERVER_URL";

        /// <summary>How the records are written for the server and the save: no nulls, no loops.</summary>
        public static readonly JsonSerializerSettings ServerJsonSetting = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        /// <summary>The user's ID, kept under "useID" (empty until one is given).</summary>
        public static string UserID => PlayerPrefs.GetString("useID", string.Empty);

        private static string ServerUrl => Environment.GetEnvironmentVariable(ServerUrlSetting) ?? string.Empty;

        /// <summary>
        /// Sends the record (a LifeTombInfo's JSON) to the leaderboards, under its SaveName (else the player's name),
        /// with its score on each board it has one for; a later record of the same name takes its place. True once sent.
        /// </summary>
        public static async UniTask<bool> UploadData(string tombInfoStr)
        {
            var info = JsonConvert.DeserializeObject<LifeTombInfo>(tombInfoStr, ServerJsonSetting);
            var record = new
            {
                Name = string.IsNullOrEmpty(info.SaveName) ? info.Name : info.SaveName,
                Scores = new Dictionary<string, string>
                {
                    [EnumRankType.LIFE.ToString()] = info.Age.ToString(CultureInfo.InvariantCulture),
                    [EnumRankType.MONEY.ToString()] = info.Money.ToString(CultureInfo.InvariantCulture),
                    [EnumRankType.CHILDREN.ToString()] = info.ChildrenName.Count.ToString(CultureInfo.InvariantCulture),
                },
                Detail = tombInfoStr,
            };
            using (var request = UnityWebRequest.Post(ServerUrl + "upload", JsonConvert.SerializeObject(record), "application/json"))
            {
                return await Send(request) != null;
            }
        }

        /// <summary>The board of the type, best first (empty when the server can't be reached).</summary>
        public static async UniTask<PlayerRankInfo> GetRankInfo(EnumRankType rankType)
        {
            using (var request = UnityWebRequest.Get(ServerUrl + "rank?type=" + rankType))
            {
                string text = await Send(request);
                return text == null ? new PlayerRankInfo() : JsonConvert.DeserializeObject<PlayerRankInfo>(text);
            }
        }

        /// <summary>The record that stands under the name on the boards; null when there is none.</summary>
        public static async UniTask<LifeTombInfo> GetDetailInfo(string name)
        {
            using (var request = UnityWebRequest.Get(ServerUrl + "detail?name=" + Uri.EscapeDataString(name)))
            {
                string text = await Send(request);
                return string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<LifeTombInfo>(text, ServerJsonSetting);
            }
        }

        /// <summary>The answer's text, or null (logged) when the request failed.</summary>
        private static async UniTask<string> Send(UnityWebRequest request)
        {
            var operation = request.SendWebRequest();
            await UniTask.WaitUntil(() => operation.isDone);
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning("Server request failed: " + request.error);
                return null;
            }
            return request.downloadHandler.text;
        }
    }
}
