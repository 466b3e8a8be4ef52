using LitJson;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using ObreTo.Models;
using ObreTo.ViewModels;
using zillerTranslate;
using static Syncfusion.Maui.Core.Views.SfViewAppearance;

namespace ObreTo.Services {
    public class TJApiService : ITJApiService
    {
        MainSongListViewModel mainSongListViewModel;
        private readonly HttpClient _httpClient;
        private TJResponse returnResponse;

        public TJResponse GetLastResponse()
        {
            return returnResponse;
        }

        string sessId { get => AppSettings.SessId; }
        public TJApiService()
        {
            var handler = new HttpClientHandler();

            // HttpClient 인스턴스 생성
            _httpClient = new HttpClient(handler);
        }

        public async Task<MyInfoResult> GetTJ6ServiceAsync()
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "6",
            };

            var responseStr = await _getTJServiceAsync(body);
            var response = JsonConvert.DeserializeObject<TJResponse>(responseStr);
            returnResponse = response;
            if (response == null || response.ReturnCode.Equals("false") || response.Result.Count < 1)
            {
                return null;
            }
            var infos = JsonConvert.DeserializeObject<List<MyInfoResult>>(response.Result[0].ToString());
            return infos[0];
        }


        public async Task<string> GetTJ99ServiceAsync()
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "99",
            };

            var responseStr = await _getTJServiceAsync(body);
            var response = JsonConvert.DeserializeObject<TJResponse>(responseStr);
            returnResponse = response;
            if (response == null || response.ReturnCode.Equals("false") || response.Result.Count < 1)
            {
                return string.Empty;
            }
            var infos = JsonConvert.DeserializeObject<List<TJ99Result>>(response.Result[0].ToString());
            return infos[0].Title;
        }

        public async Task<bool> GetTJ997ServiceAsync(string sess)
        {
            TJRequest body = new()
            {
                sessId = sess,
                specId = "997",
            };

            var responseStr = await _getTJServiceAsync(body);
            var response = JsonConvert.DeserializeObject<TJResponse>(responseStr);
            returnResponse = response;
            return response != null && response.ReturnCode.ToLower().Equals("true");
        }


        public async Task<TJ999Result> GetTJ999ServiceAsync()
        {
            TJRequest body = new()
            {
                specId = "999",
                gubun = "WINDOWS",
            };

#if DEBUG
            body.gubun = "WINDOWS_TEST";
#endif


            var responseStr = await _getTJServiceAsync(body);
            var response = JsonConvert.DeserializeObject<TJResponse>(responseStr);
            if (response == null || response.ReturnCode.Equals("false") || response.Result.Count < 1)
            {
                return null;
            }
            var infos = JsonConvert.DeserializeObject<List<TJ999Result>>(response.Result[0].ToString());
            return infos[0];
        }

        public async Task<TJ860Result> GetTJ860ServiceAsync()
        {
            TJRequest body = new()
            {
                specId = "860",
                gubun = "WINDOWS",
            };

            var responseStr = await _getTJServiceAsync(body);
            var response = JsonConvert.DeserializeObject<TJResponse>(responseStr);
            if (response == null || response.ReturnCode.Equals("false") || response.Result.Count < 1)
            {
                return null;
            }
            var infos = JsonConvert.DeserializeObject<List<TJ860Result>>(response.Result[0].ToString());
            return infos[0];
        }

        public async Task<string> GetTJ999URLServiceAsync()
        {
            TJRequest body = new()
            {
                specId = "999",
                gubun = "WINDOWS",
            };

            var responseStr = await _getTJServiceAsync(body);
            var response = JsonConvert.DeserializeObject<TJResponse>(responseStr);
            if (response == null || response.ReturnCode.Equals("false") || response.Result.Count < 1)
            {
                return string.Empty;
            }
            var infos = JsonConvert.DeserializeObject<List<TJ999Result>>(response.Result[0].ToString());
            return infos[0].UpdateFileUrl;
        }

        /// <summary>
        /// VELMENEX 홈 Tab 스페셜
        /// </summary>
        /// <returns></returns>
        public async Task<TJ200Result> GetTJ200ServiceAsync()
        {
            try
            {
                HttpRequestMessage request = new(HttpMethod.Post, AppSettings.GatewayUrl + "/ProcessPcGateway.tjc?");
                string json = JsonConvert.SerializeObject(new TJRequest()
                {
                    sessId = this.sessId,
                    specId = "200",
                    gubun = "WINDOWS",
                });
                var content = new StringContent(json, null, "application/json");
                request.Content = content;

                var apiresponse = await _httpClient.SendAsync(request);
                apiresponse.EnsureSuccessStatusCode();

                var responseData = await apiresponse.Content.ReadAsByteArrayAsync();
                string resultStr = Encoding.UTF8.GetString(responseData, 0, responseData.Length);
                var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
                returnResponse = tjresponse;
                return new()
                {
                    A0 = JsonConvert.DeserializeObject<List<Array0>>(tjresponse.Result[0].ToString()),
                    A1 = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[1].ToString()),
                    A2 = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[2].ToString()),
                    A3 = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[3].ToString()),
                    A4 = JsonConvert.DeserializeObject<List<Array4>>(tjresponse.Result[4].ToString()),
                    A5 = JsonConvert.DeserializeObject<List<Array5>>(tjresponse.Result[5].ToString()),
                    A6 = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[6].ToString()),
                    A8 = JsonConvert.DeserializeObject<List<Array8>>(tjresponse.Result[8].ToString()),
                    A9 = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[9].ToString()),
                    A10 = JsonConvert.DeserializeObject<List<Array10>>(tjresponse.Result[10].ToString()),

                };
                
            }
            catch (Exception ex)
            {
                MauiProgram.logger.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// TJ곡찾기-> 통합검색
        /// </summary>
        /// <param name="searchKeyword"></param>
        /// <param name="pageNo"></param>
        /// <returns></returns>
        public async Task<TJ101Result> GetTJ101ServiceAsync(string searchKeyword, int pageNo = 1)
        {
            try
            {
                HttpRequestMessage request = new(HttpMethod.Post, AppSettings.GatewayUrl + "/ProcessPcGateway.tjc?");
                TJRequest body = new()
                {
                    sessId = this.sessId,
                    specId = "101",
                    searchWord = searchKeyword,
                    pageNo = pageNo.ToString(),
                    rowCnt = "40",
                };

                var resultStr = await _getTJServiceAsync(body);
                var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
                returnResponse=tjresponse;
                if (tjresponse.ReturnCode.Equals("false"))
                {
                    return null;
                }
                return new()
                {
                    A0 = JsonConvert.DeserializeObject<List<SongInfoSearch>>(tjresponse.Result[0].ToString()),
                    A1 = JsonConvert.DeserializeObject<List<SongInfoSearch>>(tjresponse.Result[1].ToString()),
                    A2 = JsonConvert.DeserializeObject<List<SongInfoSearch>>(tjresponse.Result[2].ToString()),
                    A3 = JsonConvert.DeserializeObject<List<SongInfoSearch>>(tjresponse.Result[3].ToString()),
                    A4 = JsonConvert.DeserializeObject<List<SongInfoSearch>>(tjresponse.Result[4].ToString()),
                };
            }
            catch (Exception ex)
            {
                MauiProgram.logger.Error(ex);
            }
            return null;
        }

        public async Task<TJ201> GetTJ201ServiceAsync(int pageNo = 1, int rowCnt = 20)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "201",
                pageNo = pageNo.ToString(),
                rowCnt = rowCnt.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            return JsonConvert.DeserializeObject<TJ201>(resultStr);
        }

        public async Task<TJ202> GetTJ202ServiceAsync()
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "202",
            };

            var resultStr = await _getTJServiceAsync(body);
            return JsonConvert.DeserializeObject<TJ202>(resultStr);
        }

        public async Task<bool> SetTJ206ServiceAsync(string fsSeqArr)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "206",
                fsSeqArr = fsSeqArr
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            return tjresponse != null && tjresponse.ReturnCode.Equals("true");
        }

        public async Task<bool> GetTJ299ServiceAsync()
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "299"
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            return tjresponse != null && tjresponse.ReturnCode.Equals("true");
        }

        public async Task<bool> AddFavoriteSongFoloderAsync(FavoriteFolder favoriteFolder)
        {
            return await ModifyFavoriteSongFoloderAsync(favoriteFolder, "ADD");
        }
        public async Task<bool> DelFavoriteSongFoloderAsync(FavoriteFolder favoriteFolder)
        {
            return await ModifyFavoriteSongFoloderAsync(favoriteFolder, "DEL");
        }
        public async Task<bool> UpdFavoriteSongFoloderAsync(FavoriteFolder favoriteFolder)
        {
            return await ModifyFavoriteSongFoloderAsync(favoriteFolder, "UPD");
        }

        private async Task<bool> ModifyFavoriteSongFoloderAsync(FavoriteFolder favoriteFolder, string flag)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "203",
                fsSeq = favoriteFolder.Seq.ToString(),
                flag = flag,
                title= favoriteFolder.Title.ToString()
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            return tjresponse != null && tjresponse.ReturnCode.Equals("true");
        }

        public async Task<TJ204> GetTJ204ServiceAsync(string fsSeq, int pageNo = 1, int rowCnt = 20)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "204",
                fsSeq = fsSeq,
                pageNo = pageNo.ToString(),
                rowCnt = rowCnt.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            return JsonConvert.DeserializeObject<TJ204>(resultStr);
        }


        public async Task<bool> AddFavoriteSongAsync(SongInfoBase songInfo, int sSet_Temp=0, int sSet_Key=0, int sSet_Gender=0, string fsSeq = "")
        {

            return await ModifyFavoriteSongAsync(songInfo, "ADD", sSet_Temp, sSet_Key, sSet_Gender, fsSeq);
        }
        public async Task<bool> DelFavoriteSongAsync(SongInfoBase songInfo, int sSet_Temp = 0, int sSet_Key = 0, int sSet_Gender = 0, string fsSeq="")
        {
            
            return await ModifyFavoriteSongAsync(songInfo, "DEL", sSet_Temp, sSet_Key, sSet_Gender, fsSeq);
        }
        public async Task<bool> UpdFavoriteSongAsync(SongInfoBase songInfo, int sSet_Temp = 0, int sSet_Key = 0, int sSet_Gender = 0, string fsSeq="")
        {

            return await ModifyFavoriteSongAsync(songInfo, "UPD", sSet_Temp, sSet_Key, sSet_Gender, fsSeq);
        }

        private async Task<bool> ModifyFavoriteSongAsync(SongInfoBase songInfo, string flag, int sSet_Temp, int sSet_Key, int sSet_Gender, string fsSeq="")
        {
            fsSeq=songInfo.FsSeq;
            if (flag.Equals("ADD"))
            {
                if (mainSongListViewModel == null)
                    mainSongListViewModel = MauiProgram._serviceProvider.GetRequiredService<MainSongListViewModel>();

                if (mainSongListViewModel != null && mainSongListViewModel.FavoriteFolders.Count == 1)
                {
                    fsSeq = mainSongListViewModel.FavoriteFolders[0].Seq.ToString();
                }
                else
                {
                    var result = await UtilFuncs.ShowSelectFavoriteFolderPopup();
                    if (result == null || string.IsNullOrWhiteSpace(result.ToString()))
                    {
                        return false;
                    }
                    fsSeq = result.ToString();
                }
            }
            
            string gubun = "B";
            if (songInfo.Mr.Equals(FsYn.E))
            {
                gubun = "E"; 
            }
        
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "205",
                fsSeq = fsSeq,
                pro = songInfo.Pro.ToString(),
                flag = flag,
                tempo = sSet_Temp.ToString(),
                gender = sSet_Gender.ToString(),
                basekey = songInfo.Basekey,
                orgkey = songInfo.Orgkey,
                pitch = sSet_Key.ToString(),
                gubun = gubun,
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if (tjresponse != null)
            {
                UtilFuncs.ToastShow(returnResponse.ReturnMsg);
                return tjresponse.ReturnCode.Equals("true");
            }
            return false;
        }

        public async Task<TJSongInfoListResult> GetTJ300ServiceAsync(int pageNo = 1, int rowCnt = 10, string listType = "PS", string genre="B", string agType = "ALLALL")
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "300",
                listType = listType,
                genre = genre,
                agType = agType,
                pageNo = pageNo.ToString(),
                rowCnt = rowCnt.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if (tjresponse == null || tjresponse.ReturnCode.Equals("false") || tjresponse.Result.Count < 1)
            {
                return null;
            }
            return  new()
            {
                SongInfoList = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[0].ToString()),
            };
        }

        public async Task<TJ301Result> GetTJ301ServiceAsync()
        {
            try
            {
                HttpRequestMessage request = new(HttpMethod.Post, AppSettings.GatewayUrl + "/ProcessPcGateway.tjc?");
                TJRequest body = new()
                {
                    sessId = this.sessId,
                    specId = "311",
                };

                var resultStr = await _getTJServiceAsync(body);
                var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
                returnResponse = tjresponse;
                return new()
                {
                    A0 = JsonConvert.DeserializeObject<List<Array0>>(tjresponse.Result[0].ToString()),
                    A1 = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[1].ToString()),
                    A2 = JsonConvert.DeserializeObject<List<TJ301AIGenre>>(tjresponse.Result[2].ToString()),
                    A3 = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[3].ToString()),
                    A4 = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[4].ToString()),
                };
            }
            catch (Exception ex)
            {
                MauiProgram.logger.Error(ex);
            }
            return null;
        }


        public async Task<TJSongInfoListResult> GetTJ302ServiceAsync(int pageNo = 1, int rowCnt = 10)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "312",
                pageNo = pageNo.ToString(),
                rowCnt = rowCnt.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if(tjresponse == null || tjresponse.ReturnCode.Equals("empty") || tjresponse.Result.Count < 1)
            {
                return null;
            }
            return new()
            {
                SongInfoList = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[0].ToString()),
            };
        }

        public async Task<TJSongInfoListResult> GetTJ303ServiceAsync(int seq = 0, int pageNo = 1, int rowCnt = 10)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "303",
                seq = seq.ToString(),
                pageNo = pageNo.ToString(),
                rowCnt = rowCnt.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if (tjresponse == null || tjresponse.ReturnCode.Equals("empty") || tjresponse.Result.Count < 1)
            {
                return null;
            }
            return new()
            {
                SongInfoList = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[0].ToString()),
            };
        }

        public async Task<TJ304Result> GetTJ304ServiceAsync()
        {
            TJRequest body = new()
            {
                specId = "304",
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if (tjresponse == null || tjresponse.ReturnCode.Equals("false") || tjresponse.Result.Count < 1)
            {
                return null;
            }
            return new()
            {
                TJ304List = JsonConvert.DeserializeObject<List<ThemeInfo>>(tjresponse.Result[0].ToString()),
            };
        }
        /// <summary>
        /// TJCHOICE 
        /// </summary>
        /// <param name="pageNo"></param>
        /// <param name="rowCnt"></param>
        /// <param name="seq">301: 팝스케이프 , 302:월드케이팝스타즈 , 303:노래방 판매차트</param>
        /// <returns></returns>
        public async Task<TJSongInfoListResult> GetTJ305ServiceAsync(int pageNo = 1, int rowCnt = 5, string seq = "301")
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "305",
                seq = seq,
                pageNo = pageNo.ToString(),
                rowCnt = rowCnt.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            Console.WriteLine(resultStr);

            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if (tjresponse == null || string.IsNullOrWhiteSpace(tjresponse.ReturnCode) || tjresponse.ReturnCode.Equals("false") || tjresponse.Result.Count < 1)
            {
                return null;
            }
            return new()
            {
                SongInfoList = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[0].ToString()),
            };
        }


        /// <summary>
        /// 월간HOT 100
        /// 11910도 같음 (전월 HOT 100)
        /// </summary>
        /// <param name="pageNo"></param>
        /// <param name="rowCnt"></param>
        /// <param name="yyyymm">yyyymm</param>
        /// <returns></returns>
        public async Task<TJSongInfoListResult> GetTJ310ServiceAsync(int pageNo = 1, int rowCnt = 40, string yyyymm= "202309")
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "310",
                yyyymm = yyyymm,
                pageNo = pageNo.ToString(),
                rowCnt = rowCnt.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if (tjresponse == null || tjresponse.ReturnCode.Equals("false") || tjresponse.Result.Count < 1)
            {
                return null;
            }
            return new()
            {
                SongInfoList = JsonConvert.DeserializeObject<List<SongInfoBase>>(tjresponse.Result[0].ToString()),
            };
        }

        public async Task<TJ400Result> GetTJ400ServiceAsync(string listType= "PICK", int pageNo = 1, int rowCnt = 40)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "400",
                listType = listType,
                pageNo = pageNo.ToString(),
                rowCnt = rowCnt.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if (tjresponse == null || tjresponse.ReturnCode.Equals("false") || tjresponse.Result.Count < 1)
            {
                return null;
            }
            return new()
            {
                TJ400List = JsonConvert.DeserializeObject<List<LegendItem>>(tjresponse.Result[0].ToString()),
            };
        }

        public async Task<TJ401Result> GetTJ401ServiceAsync(int seq)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "401",
                seq=seq.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if (tjresponse == null || tjresponse.ReturnCode.Equals("false") || tjresponse.Result.Count < 1)
            {
                return null;
            }
            return new()
            {
                Legends = JsonConvert.DeserializeObject<List<LegendDetailItem>>(tjresponse.Result[0].ToString()),
                Comments = JsonConvert.DeserializeObject<List<CommentItem>>(tjresponse.Result[1].ToString()),
            };
        }

        public async Task<bool> GetTJ403ServiceAsync(int seq, string contents)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "403",
                seq=seq.ToString(),
                contents=contents,
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            return tjresponse != null && tjresponse.ReturnCode.Equals("true");
        }

        public async Task<bool> GetTJ402ServiceAsync(int seq)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "402",
                seq = seq.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            return tjresponse != null && tjresponse.ReturnCode.Equals("true");
        }

        public async Task<TJ410Result> GetTJ410ServiceAsync(string listType = "PICK", int pageNo = 1, int rowCnt = 40)
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "410",
                listType = listType,
                pageNo = pageNo.ToString(),
                rowCnt = rowCnt.ToString(),
            };

            var resultStr = await _getTJServiceAsync(body);
            var tjresponse = JsonConvert.DeserializeObject<TJResponse>(resultStr);
            returnResponse = tjresponse;
            if (tjresponse == null || tjresponse.ReturnCode.Equals("false") || tjresponse.Result.Count < 1)
            {
                return null;
            }
            return new()
            {
                TJ410List = JsonConvert.DeserializeObject<List<Array10>>(tjresponse.Result[0].ToString()),
            };
        }

        private async Task<string> _getTJServiceAsync(TJRequest req)
        {
            HttpRequestMessage request = new(HttpMethod.Post, AppSettings.GatewayUrl + "/ProcessPcGateway.tjc?");
            string json = JsonConvert.SerializeObject(req);
            var content = new StringContent(json, null, "application/json");
            request.Content = content;
            try
            {
                MauiProgram.logger.Debug("REQ==============================");
                MauiProgram.logger.Debug(json);
                MauiProgram.logger.Debug("=================================");

                var apiresponse = await _httpClient.SendAsync(request);
                apiresponse.EnsureSuccessStatusCode();

                return await apiresponse.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                MauiProgram.logger.Debug("Error REQ------------------------");
                MauiProgram.logger.Debug(json);
                MauiProgram.logger.Error(ex);
                MauiProgram.logger.Debug("=================================");
            }
            return string.Empty;

        }

        public async Task<UserInfo> RegisterUserAsync(UserInfo regUser)
        {
            if(regUser == null)
            {
                return null;
            }
            HttpRequestMessage request = new(HttpMethod.Post, AppSettings.GatewayUrl + "/ProcessMobileGateway.tjc");

            request.Headers.Add("Cookie", "JSESSIONID=SESSION_ID_PLACEHOLDER");
            var collection = new List<KeyValuePair<string, string>> {
                new("specId", "1"),
                new("authType", "GMAIL"),
                new("uniqueNo", "UNIQUE_NO_PLACEHOLDER"),
                new("custId", "CUST_ID_PLACEHOLDER"),
                new("passwd", "PASSWORD_PLACEHOLDER"),
                new("custName", "Sample User"),
                new("phoneNumber", "01000000000"),
                new("gubun", "ANDROID"),
                new("deviceId", "DEVICE_ID_PLACEHOLDER"),
                new("userId", "PUSH_TOKEN_PLACEHOLDER"),
                new("imgUrl", ""),
                new("birthDate", "20000101"),
                new("gender", "M")
            };
            var content = new FormUrlEncodedContent(collection);
            request.Content = content;

            var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
            var responseContent = await response.Content.ReadAsStringAsync();
            Console.WriteLine(responseContent);
            return null;
        }

        public void Login(string userId, string password)
        {
        }

        public async Task GetTJ399ServiceAsync(int pro, string gubun = "B")
        {
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "399",
                pro = pro.ToString(),
                gubun = gubun,
            };

            var responseStr = await _getTJServiceAsync(body);
            var response = JsonConvert.DeserializeObject<TJResponse>(responseStr);
            returnResponse = response;
            if(response != null && !response.ReturnCode.Equals("false"))
            {
                int cnt = response.Result.Count;
            }
        }

        public async Task GetTJ398ServiceAsync()
        {
            if(sessId == "99999")
                return;

            string os = UtilFuncs.GetWindowsVersion();
            string ver = AppInfo.Current.VersionString;
            TJRequest body = new()
            {
                sessId = this.sessId,
                specId = "398",
                os = os,
                ver = ver,
            };

            var responseStr = await _getTJServiceAsync(body);
            var response = JsonConvert.DeserializeObject<TJResponse>(responseStr);
            returnResponse = response;
            if (response != null && !response.ReturnCode.Equals("false"))
            {
                int cnt = response.Result.Count;
            }
        }

    }
}
