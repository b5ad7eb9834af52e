/*
 * Splits a named drop and an amount into several pickup objects, each holding at most a per-type
 * cap. The amount is first scaled by the injected drop-amount setting. Health drops use a cap of
 * 5. Other drops map their name to an ammo type, which picks the cap. Every stack is full except
 * possibly the last, which holds the remainder. All pickups are created at the origin with a
 * random rotation.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AmmoDropUtil : IDropSpawner {
    [Inject( WorldFactor.AMMO_DROP_AMOUNT )]
    public ISetting<float> _dropAmountFactor { get; set; }

    private Dictionary<string, AmmoType> _map;
    /// <summary>
    /// Built on first access from every AmmoType value, keyed by the value's ToString name, so a
    /// drop string must match an enum name exactly or the lookup throws.
    /// </summary>
    private Dictionary<string, AmmoType> map {
        get {
            if ( _map == null ) {
                _map = new Dictionary<string, AmmoType>();
                AmmoType[] types = (AmmoType[])Enum.GetValues( typeof( AmmoType ) );
                foreach ( var t in types ) {
                    _map.Add( t.ToString(), t );
                }
            }
            return ( _map );
        }
    }

    public GameObject[] Drop( string drop, int num ) {
        // The cast truncates, so 7 scaled by 0.5 gives 3, not 4.
        num = (int)( num * _dropAmountFactor.val );
        var hp = ( drop == Tools.ToString( DropPool.DropType.HP ) );
        // Health drops keep this cap, and so does any ammo type without its own case below.
        int max = 5;
        if ( !hp ) {
            switch ( map[ drop ] ) {
                case AmmoType.ENERGY:
                    max = 15;
                    break;
                case AmmoType.BULLET:
                    max = 150;
                    break;
                case AmmoType.PLASMA:
                    max = 10;
                    break;
                case AmmoType.DART:
                    max = 8;
                    break;
                case AmmoType.MISSILE:
                    max = 2;
                    break;
                case AmmoType.ADVANCED:
                    max = 1;
                    break;
                case AmmoType.NANITES:
                    max = 10;
                    break;
                default:
                    break;
            }
        }
        // For example, 320 BULLET gives ceil(320 / 150) = 3 pickups of 150, 150 and 20; a scaled
        // amount of 0 gives an empty array.
        var mod = (int)Mathf.Ceil( num / (float)max );
        var arr = new GameObject[ mod ];
        int total = 0;
        for ( int i = 0; i < mod; i++ ) {
            // Only the last stack can overshoot, because total only reaches num on the final pass.
            if ( total + max > num ) {
                // if we are about to spawn more than we need to..
                arr[ i ] = hp ? AmmoPickup.Drop( num - total, Vector3.zero, UnityEngine.Random.rotation, 0 ) : AmmoPickup.Drop( map[ drop ], num - total, Vector3.zero, UnityEngine.Random.rotation, 0 );
            } else {
                arr[ i ] = hp ? AmmoPickup.Drop( max, Vector3.zero, UnityEngine.Random.rotation, 0 ) : AmmoPickup.Drop( map[ drop ], max, Vector3.zero, UnityEngine.Random.rotation, 0 );
            }
            total += max;
        }

        return ( arr );
    }
}
