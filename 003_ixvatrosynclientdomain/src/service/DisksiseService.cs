/*
 * Reads disk usage figures from the app server. Each method builds a request from a relative path,
 * sends it to DomainCache.AppBaseUrl and unwraps the BaseDTO envelope around a DisksiseDTO.
 * Getdisksise checks statusCode itself and throws ApplicationException on anything but OK, while
 * GetPerDiskUsed hands the status check to ServiceExceptions.ReDataIsOK.
 */
using System;
using ixvatro.synclient.domain.model.dto;

namespace ixvatro.synclient.domain.service
{
    public class DisksiseService : ServiceBase
    {
        /// <summary>
        /// 账号信息
        /// </summary>
        private class DisksiseURL
        {
            public static readonly string disksise = "sc/file/disksise";
            public static readonly string PersonaldiskUsed = "sc/disk/getPersonalDiskUsedSizeByUserId";
        }

        /// <summary>
        /// 获取网盘账号信息
        /// </summary>
        /// <returns></returns>
        public DisksiseDTO Getdisksise() {
            var request = RequestBuilder.CreateGetDisksise(DisksiseURL.disksise);
            var response = this.Execute<BaseDTO<DisksiseDTO>>(request, DomainCache.AppBaseUrl);

            DisksiseDTO returnDTO = null;
            // Exact, case-sensitive match on OK, the same text as DomainConst.OkMark; the failure
            // branch logs the formatted ServiceErrorMsg and throws that same text as an
            // ApplicationException.
            if ("OK" == response.statusCode)
            {
                returnDTO = response.data;
            }
            else
            {
                string strLog = string.Format(DomainConst.ServiceErrorMsg, "UserService.Logon", response.statusCode, response.error);
                Log.Error(strLog);
                throw new ApplicationException(strLog);
            }

            return returnDTO;
        }

        /// <summary>
        /// Reads usedSize once statusCode is "OK"; any other status is raised as ServiceException.
        /// </summary>
        public long GetPerDiskUsed()
        {
            var request = RequestBuilder.CreateRequest(DisksiseURL.PersonaldiskUsed);
            var response = this.Execute<BaseDTO<DisksiseDTO>>(request, DomainCache.AppBaseUrl);
            ixvatro.component.ServiceExceptions.ReDataIsOK(response.statusCode, "DisksiseService_GetPerDiskUsed");
            // Only usedSize is taken from the reply; a null data part would throw here.
            return response.data.usedSize; 
        }
    }
}
