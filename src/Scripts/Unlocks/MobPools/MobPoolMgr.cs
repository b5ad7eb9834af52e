using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.pool.api;

public class MobPoolMgr : PoolMgrBase<MobPool, MobPoolData, ChassisType>, IMobPoolMgr {
    protected override string RESOURCES_PATH { get { return ( "Data/MobPools" ); } }
    [Inject( WorldFactor.ELITE_FLATNESS_SCALE )]
    public ISetting<float> _eliteFlatnessScale { get; set; }

    private const int MAX_INSTANCE_SHORTFALL = 1;
    private const int MAX_ROLL_ATTEMPTS = 10;

    protected override bool IsLocked( MobPoolData data ) {
        return ( !data.subpool && !unlockMgr.IsUnlocked( UnlockCat.MOB, data.guid ) );
    }

    public List<string> Roll( MobPoolName pool, int minTypes, int maxTypes, int instances, float flatness ) {
        if ( pool == MobPoolName.NONE ) {
            return ( new List<string>() );
        }
        string p = ( (int)pool ).ToString();

        List<string> temp = null;

        //  This huge loop is used to try and generate a pool with enough given instances
        for ( int iter = 0; iter < MAX_ROLL_ATTEMPTS; iter++ ) {
            temp = Roll( p, minTypes, maxTypes, instances, flatness );
            if ( temp.Count > 0 && temp.Count >= instances - MAX_INSTANCE_SHORTFALL ) {
                return ( temp );
            }
        }
        return ( temp );
    }

    private List<string> Roll( string pool, int min, int max, int instances, float flatness ) {
        if ( instances > 3 ) {
            min = Mathf.Max( 2, min );
        }
        if ( instances < MAX_ROLL_ATTEMPTS ) {
            max = Mathf.Min( 3, max );
        }
        var flim = UnityEngine.Random.Range( min, max + 1 );

        //  Roll so we can expand out subpools
        List<MobPoolData> rolled = _pools[ pool ].Roll( flatness, flim );

        //  Expand out our wrapper array
        List<WeightedMobData> datas = new List<WeightedMobData>();

        //  Expand out our mutli-pools
        foreach ( MobPoolData d in rolled ) {
            if ( d.subpool ) {
                List<MobPoolData> temp = _pools[ d.name ].Roll( flatness * (float)_eliteFlatnessScale.val, 1 );
                if ( temp != null && temp.Count > 0 ) {
                    //  Only one level of subpool
                    var dat = temp[ 0 ];
                    if ( dat.subpool ) {
                        throw new Exception( "Mob pools cannot be more than one subpool deep!" );
                    }
                    datas.Add( new WeightedMobData( dat, d.weight ) );
                }
            }
            else {
                //  Extrapolate out all instances of our data
                datas.Add( new WeightedMobData( d, d.weight ) );
            }
        }

        //  Heaviest weights first
        var sorted = from d in datas orderby d.weight descending select d;
        var data = sorted.ToArray();

        //  We're just going to quant here
        flim = datas.Count;
        var quant = 2.0f / flim;

        //  Get our proportions in gaussian space
        var proportions = new float[ flim ];
        float total = 0;
        int mod = 0;
        foreach ( var it in data ) {
            var temp = Gaussian( (quant / 2) + mod * quant );
            proportions[ mod ] = temp;
            total += temp;
            ++mod;
        }

        //  Normalize and scale them by their configured weight
        float total2 = 0;
        for ( int iter = 0; iter < flim; iter++ ) {
            proportions[ iter ] /= total;
            proportions[ iter ] = Mathf.Lerp( proportions[ iter ], proportions[ iter ] * data[ iter ].weight, 0.5f );
            total2 += proportions[ iter ];
        }

        for ( int iter = 0; iter < flim; iter++ ) {
            proportions[ iter ] /= total2;
            proportions[ iter ] = Mathf.Lerp( proportions[ iter ], 1 / (float)flim, flatness );
        }

        //  Now that we have our gaussian proportions, we're going to round that out to our real values... Then resolve whether or not its doable with our instance cap)
        int[] intProps = new int[ data.Length ];        
        //  Get our proper distribution
        for ( int iter = 0; iter < flim; iter++ ) {
            intProps[ iter ] = Mathf.RoundToInt( proportions[ iter ] * instances );
        }

        //  Now, we're just going to find anything too big and shrink it...
        List<int> valids = new List<int>();
        for ( int iter = 0; iter < data.Length; iter++ ) {
            if ( data[ iter ].data.maxInstances == 0 || intProps[ iter ] < data[ iter ].data.maxInstances ) {
                valids.Add( iter );
            }
        }

        //  Now, for anything that has been pruned down, we're gonna find something to fit...
        for ( int iter = 0; iter < data.Length; iter++ ) {
            if ( data[ iter ].data.maxInstances > 0 && data[ iter ].data.maxInstances < intProps[ iter ] ) {
                int rem = intProps[ iter ] - data[ iter ].data.maxInstances;
                intProps[ iter ] = data[ iter ].data.maxInstances;
                if ( valids.Count > 0 ) {
                    for ( int iter2 = 0; iter2 < valids.Count; iter2++ ) {
                        if ( rem <= 0 ) {
                            break;
                        }
                        var tempIter = valids[ UnityEngine.Random.Range( 0, valids.Count ) ];
                        int mi = data[ tempIter ].data.maxInstances;

                        //  If our respective target is not limited...
                        if ( mi == 0 ) {
                            intProps[ tempIter ] += rem;
                            rem = 0;
                            break;
                        }

                        //  Find how many spaces are left in our respective targets pool
                        int diff = mi - intProps[ tempIter ];

                        //  If we need fewer spaces than there are left in our respective target...
                        if ( diff >= rem ) {
                            intProps[ tempIter ] += rem;
                            if ( diff == rem ) {
                                valids.Remove( tempIter );
                            }
                            rem = 0;
                        }
                        //  If the space we have left is not enough to cover our entire requisition
                        else {
                            intProps[ tempIter ] = mi;
                            rem -= diff;
                            valids.Remove( tempIter );
                        }
                    }
                }
            }
        }

        List<string> final = new List<string>();
        for ( int iter = 0; iter < data.Length; iter++ ) {
            for ( int iter2 = 0; iter2 < intProps[ iter ]; iter2++ ) {
                final.Add( data[ iter ].data.name );
            }
        }


        return ( final );
    }

    private float Gaussian( float x, float s = 1 ) {
        return ( ( ( 1 / ( s * Mathf.Sqrt( 2 * Mathf.PI ) ) ) * Mathf.Exp( ( -( x * x ) ) / ( 2f * ( s * s ) ) ) ) );
    }

    private struct WeightedMobData {
        public MobPoolData data;
        public int weight;

        public WeightedMobData( MobPoolData dat, int w ) {
            data = dat;
            weight = w;
        }
    }
}
