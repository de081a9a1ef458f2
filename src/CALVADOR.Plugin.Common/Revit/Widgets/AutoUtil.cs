using System;
using Autodesk.Revit.DB;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace CALVADOR.Plugin.Common.Revit.Widgets
{
    public static class AutoUtil
    {
        /// <summary>
        /// 在一个事务中执行
        /// </summary>
        public static void AutoTransaction(this Document doc, Action action)
        {
            using (var transaction = new Transaction(doc, "AutoTransaction"))
            {
                transaction.Start();
                action();
                transaction.Commit();
            }
        }

        /// <summary>
        /// 重复执行，直到用户取消
        /// </summary>
        public static void RepeatCommand(Action action)
        {
            while (true)
            {
                try
                {
                    action();
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
    }

    public static class GetElementUtil
    {
        public static Element GetElement(this ElementId id, Document doc) => doc.GetElement(id);

        public static Element GetElement(this Reference reference, Document doc) => doc.GetElement(reference);
    }

    public static class XYZExtension
    {
        /// <summary>
        /// 两向量是否平行（同向或反向）
        /// </summary>
        public static bool IsParallel(this XYZ xyz, XYZ other) =>
            xyz.Normalize().CrossProduct(other.Normalize()).GetLength() < 1e-6;
    }
}
