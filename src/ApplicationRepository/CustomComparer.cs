using System.Collections.Generic;

namespace PrideMex.ApplicationRepository
{
   /// <summary>
   /// Simple custom comparer that use a comparison where a traditional static Comparing function
   /// would not exist, such as IList<T>
   /// </summary>
   /// <typeparam name="T"></typeparam>
   internal class CustomComparer<T> : IComparer<T>
   {
      readonly System.Comparison<T> _comparison;

      public CustomComparer(System.Comparison<T> comparison)
      {
         _comparison = comparison;
      }

      public int Compare(T x, T y)
      {
         return _comparison.Invoke(x, y);
      }

   }
}
