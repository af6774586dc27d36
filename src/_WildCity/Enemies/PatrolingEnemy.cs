/*
 * Gives moving enemies a typed parameter object stored by SetParameters. EnemyParameters is the
 * empty base that such types derive from.
 */
using AdvancedInspector;
using THUtils;
using UnityEngine;

namespace _WildCity.Enemies
{
     public abstract class PatrolingEnemy<T> : MovingEnemyBase where T : EnemyParameters
     {
          protected T _parameters;
          
          public void SetParameters (T parameters)
          {
               _parameters = parameters;
          }
     }

     public class EnemyParameters
     {
          
     }
}
