using System;

namespace CALVADOR.Plugin.Common.Common
{
    public static class RandomUtil
    {
        private static readonly Random Random = new Random();

        /// <summary>
        /// 0 到 max - 1 的随机数
        /// </summary>
        public static int GenerateRandomNum(int max) => Random.Next(max);
    }
}
