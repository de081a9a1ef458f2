using System;
using LicenseServer;

namespace CALVADOR.Plugin.Author.Author
{
    /// <summary>
    /// 授权：按模块编码向授权服务器查询
    /// </summary>
    public static class Authorize
    {
        public const string codeGeneral = "CALVADOR.General";

        public static bool IsAuthorized(string moduleCode) => LicenseClient.Verify(moduleCode, Environment.MachineName);
    }
}
