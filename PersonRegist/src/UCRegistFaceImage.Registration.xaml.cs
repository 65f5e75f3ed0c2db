/*
 * Handles the confirm button of the face registration window. It checks the age and expiry input,
 * then gathers the form fields and the list of face images into one registration request. The
 * request is posted to every configured server, each in a JSON shape chosen by that server's
 * version. The global FMUnitVersion is switched per server and restored afterwards. The first
 * successful response supplies the ID and date for a rebuilt person record, except in file-add
 * mode, which updates a copy of the existing record. The form is then reset, resOpe is set to 1
 * and the window closes; without s_flg or a preview image, the window closes with resOpe 0 and
 * nothing is posted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using FaceMatchingMain;
using Lib_SessionStateInfo;
using Lib_CFaceDetect;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;
using System.Drawing;
using System.Globalization;
using System.Resources;
using PersonRegist;

namespace PersonRegist
{
    public partial class UCRegistFaceImage : ucDateTimeContainWindow
    {
        /// <summary>
        /// Any exception raised during validation, request building or posting goes to
        /// ExceptionAfterProc, and the routed event is then marked handled.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region 年齢入力チェック
                if (!string.IsNullOrEmpty(ageTB.Text))
                {
                    if (!string.IsNullOrEmpty(ageTB.Text))
                    {
                        int age = -1;
                        // A non-numeric age leaves age at -1, which falls outside 0 to 150, so
                        // "abc" and "200" both stop here with the same message. An empty age skips
                        // the check and is sent as "".
                        if (!int.TryParse(ageTB.Text, out age))
                        {
                            age = -1;
                        }
                        if (age < 0 || age > 150)
                        {
                            System.Windows.MessageBox.Show(Properties.Resources.STR_03_024, Properties.Resources.STR_03_001, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }
                }
                #endregion

                #region 有効期限入力チェック
                // The expiry is checked only when its checkbox is both visible and checked, and
                // any date earlier than the current local time stops registration.
                if (checkboxExpireDate.IsVisible && checkboxExpireDate.IsChecked == true)
                {
                    System.DateTime selectDate = calendorExpireDate.GetDateTime();
                    if (selectDate < System.DateTime.Now)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.STR_03_044, Properties.Resources.STR_03_001, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                #endregion

                // Posting requires both s_flg and a preview image; otherwise the outer else closes
                // the window with resOpe 0.
                if (s_flg && previewImage.Source != null)
                {
                    // ログ出力
                    CommonUtil.OpLog("OPE_LOG_FACEMATCHING_CLICK_REGIST", "OPE_LOG_FORMNAME_FACEWINDOW", "");

                    CommonUtil.Log("UCRegistFaceImage", CommonUtil.Level.Debug, "okButton_Click()");

                    RegImageCond regReq = new RegImageCond();
                    ArrayList regImageCond = new ArrayList();

                    // The two add modes reuse the existing person's IDs, while new registrations
                    // build both IDs from GetMacAddress and a millisecond timestamp.
                    if (screenClass == REGIST_CLASS.FILE_ADD ||
                       screenClass == REGIST_CLASS.DISP_ADD)
                    {
                        // 追加の場合は、登録データのID採番を別途実施する。
                        regReq.rtAlearmMatchingInfoId = personData.rt_alarm_matching_info_id;
                        regReq.matching_list_id = matchingListId;
                    }
                    else
                    {
                        regReq.rtAlearmMatchingInfoId = GetMacAddress() + ":" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
                        // Both IDs have the form of the GetMacAddress text, a colon and
                        // yyyyMMddHHmmssfff. newRtAlarmMatchingInfoId appends ":0" and is later
                        // given to every face that is not yet stored.
                        regReq.matching_list_id = GetMacAddress() + ":" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);

                        // 新規の場合は、データのID採番をここで実施し、共通部に保持する。
                        newRtAlarmMatchingInfoId = regReq.matching_list_id + ":0";
                    }

                    regReq.lastName = string.IsNullOrEmpty(lastNameTB.Text) ? "" : lastNameTB.Text;

                    regReq.firstName = string.IsNullOrEmpty(firstNameTB.Text) ? "" : firstNameTB.Text;

                    regReq.age = string.IsNullOrEmpty(ageTB.Text) ? "" : ageTB.Text;
                    // The first radio button sends "0" and the second sends "1". If neither is
                    // checked, "-1" is sent. These codes are turned back into display text through
                    // FaceMatchingConst after a successful post.
                    if (genderRB1.IsChecked == true)
                    {
                        regReq.sex = "0";
                    }
                    else if (genderRB2.IsChecked == true)
                    {
                        regReq.sex = "1";
                    }
                    else
                    {
                        regReq.sex = "-1";
                    }

                    regReq.remarks = string.IsNullOrEmpty(remarksTB.Text) ? "" : remarksTB.Text;

                    SortedList<int, string> categoryList = CommonUtil.CategoryList;
                    if (ComboCategory.SelectedItem == null)
                    {
                        regReq.category = "0";
                    }
                    else
                    {
                        string selectedCategory = ComboCategory.SelectedItem.ToString();
                        int categoryCode = 0;
                        // The category is found by matching the display text against the values in
                        // CategoryList. If no value matches, categoryCode stays 0, the same as having
                        // no selection.
                        foreach (KeyValuePair<int, string> pair in categoryList)
                        {
                            if (pair.Value == selectedCategory)
                            {
                                categoryCode = pair.Key;
                                break;
                            }
                        }

                        regReq.category = categoryCode.ToString();
                    }

                    // A checked display box sends display_status "0" and an unchecked one sends
                    // "1".
                    if (chk_Disp.IsChecked == true)
                    {
                        regReq.display_status = "0";
                    }
                    else
                    {
                        regReq.display_status = "1";
                    }
                    // The slider string is parsed with en-US rules so a "." decimal point works
                    // whatever the machine culture is. The result is scaled by 1000 and rounded,
                    // so "0.755" becomes "755".
                    regReq.sensitivity = ((int)Math.Round(Double.Parse(uc_Sliderbar.SliderSimilarity, CultureInfo.GetCultureInfo("en-US")) * 1000)).ToString();
                    // Add modes send no main image and keep the person's matching status. New
                    // registrations send the preview image and matching status "0".
                    if (screenClass == REGIST_CLASS.FILE_ADD ||
                        screenClass == REGIST_CLASS.DISP_ADD)
                    {
                        regReq.registrationStatus = "0";
                        regReq.matchingStatus = personData.matchingStatus;
                        regReq.registeredImgBinary = null;

                        // 誤登録防止ダイアログを表示したか(「はい」「いいえ」を選択した)
                        regReq.misinfo_flg = "0";
                    }
                    else
                    {
                        regReq.registrationStatus = "0";
                        regReq.matchingStatus = "0";
                        regReq.registeredImgBinary = (BitmapImage)this.previewImage.Source;
                    }

                    // The face count is the registered count plus one when a new face was added.
                    // For example, 2 registered faces plus a new one give 3 entries, and this
                    // count is also passed to the JSON builders.
                    int _registFaceImages = registFaces;
                    if (isNewFaceAdd) _registFaceImages++;

                    int _registTargetIndex = 1;
                    ArrayList facesList = new ArrayList();
                    // The main face gets imgId "0" and the others are numbered from 1 in list
                    // order, so with three faces and mainFaceIndex 1 the ids are "1", "0", "2".
                    // The arrays rtAlarmMatchingInfoId, registListImages and eye are read at the
                    // same position, so each needs at least _registFaceImages entries.
                    for (int loop = 0; loop < _registFaceImages; loop++)
                    {
                        RegFaces subFace = new RegFaces();

                        // 選択インデックス以外
                        if (loop == mainFaceIndex)
                        {
                            subFace.imgId = "0";
                        }
                        else
                        {
                            subFace.imgId = String.Format("{0}", _registTargetIndex++);
                        }

                        // 新規追加
                        if (rtAlarmMatchingInfoId[loop] == null)
                        {
                            // A null stored ID marks a face the server does not hold yet, so its
                            // image is sent with the new ID. Faces already registered send only
                            // their stored ID and no image.
                            subFace.imgBinary = (BitmapImage)registListImages[loop].Source;
                            subFace.rtAlarmMatchingInfoId = newRtAlarmMatchingInfoId;
                        }
                        else
                        {
                            subFace.imgBinary = null;
                            subFace.rtAlarmMatchingInfoId = rtAlarmMatchingInfoId[loop];
                        }
                        subFace.eye.Copy(eye[loop]);
                        facesList.Add(subFace);
                    }
                    regReq.faces = facesList;

                    // 有効期限
                    if (calendorExpireDate.GetDateTime() >= System.DateTime.Parse("2099/12/31 23:59:00"))
                    {
                        // A date at or after 2099/12/31 23:59 counts as no expiry. Clearing the
                        // checkbox sends the request without expire_date and with delete type "3".
                        checkboxExpireDate.IsChecked = false;
                    }
                    if (checkboxExpireDate.IsVisible && checkboxExpireDate.IsChecked == true)
                    {
                        // The expiry is sent in UTC as yyyy-MM-ddTHH:mm. Delete type "2" is used
                        // only when the delete radio is selected; otherwise it is "3", the same
                        // value used when no expiry applies.
                        regReq.expire_date = calendorExpireDate.GetDateTime().ToUniversalTime().ToString("yyyy-MM-ddTHH:mm");
                        if (radioDeleteTypeDelete.IsChecked == true)
                        {
                            regReq.delete_type_flg = "2";
                        }
                        else
                        {
                            regReq.delete_type_flg = "3";
                        }
                    }
                    else
                    {
                        regReq.delete_type_flg = "3";
                    }

                    regImageCond.Add(regReq);

                    JsonUtil json = new JsonUtil();
                    bool error = false;
                    string a1Json = "";
                    string serverRet = "";
                    InterfaceHeader header = new InterfaceHeader();
                    // The connection check fills header, which the error dialog uses later. Only
                    // SERVER_OK leads to posting; any other status leaves a1Json empty and goes to
                    // the error branch.
                    SERVER_STATUS sstt = CheckConnectionServer(header);
                    if (sstt == SERVER_STATUS.SERVER_OK)
                    {
                        String jsonStr = null;
                        // All three JSON shapes are built once from the same request and reused
                        // for each server.
                        String jsonStr1 = json.CreateJsonForRegistImg2(_registFaceImages.ToString(), regImageCond);
                        String jsonStr2 = json.CreateJsonForRegistImg4(_registFaceImages.ToString(), regImageCond);
                        String jsonStr3 = json.CreateJsonForRegistImg5(_registFaceImages.ToString(), regImageCond);

                        // The global version is saved here so the finally block can restore it
                        // after the per-server changes.
                        int pre_ver = CommonUtil.FMUnitVersion;

                        error = false;
                        a1Json = "";
                        serverRet = "";

                        try
                        {
                            foreach (XmlConfig.ServerInfo server in XmlConfig.GetAllServer())
                            {
                                // A server reporting version 0 is skipped without being counted as
                                // an error.
                                int _version = CommonUtil.GetServerVersion(server.IpAddr, server.Port);
                                if (_version == 0)
                                { continue; }

                                // FMUnitVersion is set for each server while its JSON is posted. The
                                // previous value is restored after the loop, also when it fails.
                                CommonUtil.FMUnitVersion = _version;

                                // Servers at 500 or above get the RegistImg5 text, and 400 to 499
                                // get the RegistImg4 text. Lower versions get the RegistImg2 text,
                                // so a server reporting 450 receives jsonStr2.
                                if (_version >= 500)
                                {
                                    jsonStr = jsonStr3;
                                }
                                else if (_version >= 400)
                                {
                                    jsonStr = jsonStr2;
                                }
                                else
                                {
                                    jsonStr = jsonStr1;
                                }

                                string target_url = CommonUtil.GetInterfaceUrl(ParameterInfo.KEY2_REGISTER_IMG2, server.IpAddr, server.Port);

                                InterfaceHeader _header = new InterfaceHeader();
                                serverRet = json.PostJson(target_url, jsonStr, _header);

                                // A server answering RES_NG marks the run as failed and copies its
                                // first status and error code into the shared header. When several
                                // servers fail, the last one's codes are kept.
                                if (FaceMatchingConst.RES_NG == _header.XStatus[0])
                                {
                                    error = true;
                                    try
                                    {
                                        if (_header.XStatus != null)
                                            header.XStatus = new String[] { _header.XStatus[0] };
                                        if (_header.XErrorCode != null)
                                            header.XErrorCode = new String[] { _header.XErrorCode[0] };
                                    }
                                    catch
                                    { }
                                }
                                else
                                {
                                    // リスキャン用の結果情報は先頭を保持する                           
                                    if (a1Json == "")
                                    {
                                        // Only the first successful response is kept, and it later
                                        // supplies the registration ID and date.
                                        a1Json = serverRet;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            CommonUtil.FMUnitVersion = pre_ver;
                        }

                    }
                    // One successful server is enough to finish the registration. Failures on
                    // other servers are shown in the error dialog, but the record is still updated
                    // and the window still closes.
                    if (a1Json != "")
                    {
                        if (picBox.Image != null)
                        {
                            picBox.Image.Dispose();
                        }

                        if (error)
                        {
                            CommonUtil.ShowErrorDialog(new ErrResult(0, header), this);
                        }


                        if (screenClass == REGIST_CLASS.FILE_ADD)
                        {
                            // In file-add mode, a copy of the existing record is updated with the
                            // name and the image at mainFaceIndex; no server data is read.
                            personData = new PersonData(personData);

                            personData.name = regReq.firstName + " " + regReq.lastName;
                            personData.faceImage = (BitmapImage)this.registListImages[mainFaceIndex].Source;
                        }
                        else
                        {
                            // Other modes rebuild the record from the first sect_result entry of
                            // the kept response, converting its UTC registration date to local
                            // time. The name is the first name, a space, then the last name.
                            dynamic data = json.JsonToDynamicData(a1Json); //dynamicにデシリアライズ

                            personData = new PersonData(data.sect_result[0].rt_alarm_matching_info_id,
                                                        (BitmapImage)this.previewImage.Source,
                                                        SaveAsTempJpeg((BitmapImage)this.previewImage.Source),
                                                        GetFormatedDate(DateTimeUtil.ConvUTCToLocalDateTime(data.sect_result[0].registration_date), 0),
                                                        DateTimeUtil.ConvUTCToLocalDateTime(data.sect_result[0].registration_date),
                                                        firstNameTB.Text + " " + lastNameTB.Text,
                                                        regReq.category,
                                                        regReq.display_status,
                                                        true,
                                                        false,
                                                        regReq.sensitivity);
                        }

                        personData.age = regReq.age;
                        string sex;
                        // Any code other than the three FaceMatchingConst values gives an empty
                        // display string.
                        if (regReq.sex == FaceMatchingConst.MAN)
                        {
                            sex = Properties.Resources.STR_03_013;
                        }
                        else if (regReq.sex == FaceMatchingConst.WOMAN)
                        {
                            sex = Properties.Resources.STR_03_014;
                        }
                        else if (regReq.sex == FaceMatchingConst.UNKNOWN)
                        {
                            sex = Properties.Resources.STR_03_015;
                        }
                        else
                        {
                            sex = "";
                        }
                        personData.sex = sex;
                        personData.remarks = regReq.remarks;

                        int c = 0;
                        // This reverses the earlier category lookup and turns the numeric code
                        // back into display text. A code missing from CategoryList leaves the
                        // category empty.
                        Int32.TryParse(regReq.category, out c);
                        personData.category = "";
                        foreach (KeyValuePair<int, string> pair in categoryList)
                        {
                            if (pair.Key == c)
                            {
                                personData.category = pair.Value;
                            }
                        }

                        personData.sensitivity = regReq.sensitivity;
                        personData.expireDate = regReq.expire_date;
                        personData.deleteType = regReq.delete_type_flg;

                        initializesValues();

                        // After the form reset, the dialog button and dropping onto dialogTB are
                        // disabled only for DISP_NEW and enabled for every other mode.
                        if (screenClass == REGIST_CLASS.DISP_NEW)
                        {
                            dialogButton.IsEnabled = false;
                            dialogTB.AllowDrop = false;
                        }
                        else
                        {
                            dialogButton.IsEnabled = true;
                            dialogTB.AllowDrop = true;
                        }

                        // 登録種別の処理結果を取得する。
                        initializesStatus(screenClass);

                        // resOpe 1 marks a completed registration for whoever reads it after
                        // Close.
                        resOpe = 1;
                        Close();
                    }
                    else
                    {
                        UCDialog dlg = new UCDialog();
                        // The registration and display limits are reported from the connection
                        // status. Every other failure is reported from the header codes.
                        if (sstt == SERVER_STATUS.REGIST_MAX || sstt == SERVER_STATUS.DISPLAY_MAX)
                        {
                            CommonUtil.ShowErrorDialog(new ErrResult(sstt), this);
                        }
                        else
                        {
                            CommonUtil.ShowErrorDialog(new ErrResult(0, header), this);
                        }
                    }
                }
                else
                {
                    resOpe = 0;
                    Close();
                }
            }
            catch (Exception err)
            {
                ExceptionAfterProc.AfterProc(err);
                // Marking the event handled keeps the exception's click from being processed
                // further along the route.
                e.Handled = true;
            }
        }
    }
}
