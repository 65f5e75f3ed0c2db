using System;

namespace Lorvolin.Bus.Asx.Logic.Equipments.Common
{
    /// <summary>
    /// 顔検知アラームのデータ
    /// </summary>
    [Serializable]
    public class FaceMatchingAlarmData
    {
        /// <summary>GUID</summary>
        public string Guid { get; set; }

        /// <summary>カテゴリ</summary>
        public int Category { get; set; }

        /// <summary>スコア</summary>
        public double Score { get; set; }

        /// <summary>サーバー ID</summary>
        public int SvID { get; set; }

        /// <summary>検知画像のパス</summary>
        public string DctPath { get; set; }

        /// <summary>登録画像のパス</summary>
        public string RegPath { get; set; }
    }
}
