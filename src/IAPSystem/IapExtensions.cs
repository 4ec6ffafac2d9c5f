/*
 * Helpers for IAP items. They read a member's name from a lambda, collect the product names of all
 * static IapType fields in the IapTypes namespace, and build an IapItem from an IIapItem.
 * GetTypeForStatistics reduces a product id to a type word with two regex passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using IAPSystem.IapTypes;

namespace IAPSystem
{
    public static class IapExtensions
    {
        /// <summary>
        /// Expects a lambda whose body is a member access, as in () =&gt; Coins2, which returns
        /// "Coins2"; any other body fails the cast with InvalidCastException.
        /// </summary>
        public static string GetPropName<TResult>(Expression<Func<TResult>> expression)
        {
            var memberExpression = (MemberExpression) expression.Body;
            return memberExpression.Member.Name;
        }

        public static string[] GetStaticTypes()
        {
            const string nspace = "IAPSystem.IapTypes";
            var types = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => t.IsClass && t.Namespace == nspace);
            var typeList = types as IList<Type> ?? types.ToList();
            // Static classes appear in reflection as both abstract and sealed, which is how they
            // are picked out here.
            var filteredStaticTypes = typeList.ToList().Where(type => type.IsAbstract && type.IsSealed).ToList();

            var fileds = new List<FieldInfo>();
            foreach (var staticType in filteredStaticTypes)
            {
                fileds.AddRange(staticType.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy));
            }
            
            // Each field value is unboxed as IapType, so every public static field of those
            // classes must be one. Names go through IapName, so Coins5 yields "5_coins".
            return fileds.Select(field => (IapType) field.GetValue(null)).Select(iapvalue => iapvalue.IapName).ToArray();
        }

        public static IIapBonus GetBonusItem(IIapItem item)
        {
            var bonusItem = item as IIapBonus;
            return bonusItem;
        }

        /// <summary>
        /// Only items implementing IIapSubItem get a sub-id; others keep ActionSubId null.
        /// </summary>
        private static IapItem TryAddSubSidIapItem(IIapItem iitem, IapItem iapItem)
        {
            var subItem = iitem as IIapSubItem;

            if (subItem == null)
            {
                return iapItem;
            }

            iapItem.ActionSubId = subItem.GetSubSid();
            return iapItem;
        }

        public static IapItem CreateIapItem(IIapItem iitem)
        {
            var iapItem = new IapItem {CurType = iitem.GetIapType(), Path = iitem.GetPath(), ActionId = iitem.GetSid()};

            iapItem = TryAddSubSidIapItem(iitem, iapItem);

            return iapItem;
        }

        /// <summary>
        /// For example, "a.b.c.pack_5_gems" becomes "pack_5_gems" after the first pass and "gems"
        /// after the second.
        /// </summary>
        public static string GetTypeForStatistics(string actionName)
        {
            // With at least three dots, the greedy groups remove everything through the last dot;
            // with fewer, nothing is removed.
            var patternIdOfGame = @"(.*\.){3}";
            var a = Regex.Replace(actionName, patternIdOfGame, string.Empty);

            // Greedy, so it removes everything through the last underscore.
            const string patternId = @".*_";
            var str = Regex.Replace(a, patternId, string.Empty);

            return str;
        }
    }
}
