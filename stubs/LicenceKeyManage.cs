// Stand-in for the product's licence check (LicenceKeyManage, RegistKeyInfoOption). No licence exists
// here and none is made: the check always answers NotRegistered and no option is registered.
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.Asx.FW.Common
{
    /// <summary>
    /// ライセンスキー管理の代替です。ライセンスは常に未登録です。
    /// </summary>
    public class LicenceKeyManage
    {
        /// <summary>ライセンス状態</summary>
        public enum LicenseStatus { Normal, Broken, NotRegistered }

        /// <summary>ライセンス種別</summary>
        public enum LicenceMode { Product, Demo }

        /// <summary>オプション機能</summary>
        public enum OptionFunction { OriginalAlarmReceive, FourStreamMonitor, VIAlarmReceive, FaceMatchingFunctionOption }

        private static readonly LicenceKeyManage _instance = new LicenceKeyManage();
        private readonly List<RegistKeyInfoOption> _registKeyInfoOption = new List<RegistKeyInfoOption>();

        private LicenceKeyManage()
        {
        }

        /// <summary>唯一のインスタンス</summary>
        public static LicenceKeyManage Instance
        {
            get { return _instance; }
        }

        /// <summary>登録済みオプション (常に空)</summary>
        public List<RegistKeyInfoOption> RegistKeyInfoOption
        {
            get { return _registKeyInfoOption; }
        }

        /// <summary>デモ版の開始日 (開始しません)</summary>
        public DateTime StartDate
        {
            get { return DateTime.MaxValue; }
        }

        /// <summary>ライセンスを確認します (常に未登録)。</summary>
        public LicenseStatus CheckLicense()
        {
            return LicenseStatus.NotRegistered;
        }

        /// <summary>登録情報を読み込みます (読むものはありません)。</summary>
        public void GetRegistryDirect(bool is64Bit)
        {
        }

        /// <summary>デモ期間内かを返します (常に false)。</summary>
        public bool CheckRegistKeyPeriod(DateTime registrationDate, ref int remaining)
        {
            return false;
        }

        /// <summary>ライセンス情報をバックアップします (対象のライセンスはありません)。</summary>
        public void WriteBackupLicenseInfo()
        {
        }

        /// <summary>ライセンスを復旧します (対象のライセンスはありません)。</summary>
        public void TryRecoverLicense()
        {
        }
    }

    /// <summary>
    /// 登録済みオプションの情報です。
    /// </summary>
    public class RegistKeyInfoOption
    {
        /// <summary>ライセンス種別 (LicenceMode)</summary>
        public int Category { get; set; }

        /// <summary>オプション機能 (OptionFunction)</summary>
        public int Function { get; set; }

        /// <summary>登録日</summary>
        public DateTime RegistrationDate { get; set; }
    }
}
