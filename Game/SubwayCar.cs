using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves the world toward the car instead of moving the car, reuses pooled wall pieces, and stops
/// at stations using the stop and start curves.
/// </summary>
public class SubwayCar : MonoBehaviour
{
    private float _velocityKMH = 100;
    /// <summary>
    /// Converts km/h to m/s, so 100 km/h is about 27.8 m/s.
    /// </summary>
    private float _velocityMS => _velocityKMH / 3.6f;

    [Header("Station")]
    public float TimeToNextStation = 20f; // seconds
    private float _distToNextStation => TimeToNextStation * _velocityMS; // meters
    public float SecsWaitAtStation; // seconds

    private float _stationTimer;
    /// <summary>
    /// Distance to the station at the current speed, e.g. 20 s at 27.8 m/s is about 556 m.
    /// </summary>
    private float _distRemaining => _stationTimer * _velocityMS; // meters

    // new walls are only added when proper distance met
    public float NewWallCutoff = 35f; // meters
    private bool _addedStationThisCycle = false;
    /// <summary>
    /// Far end of the built tunnel on the z axis. It shrinks as the world moves and grows as pieces
    /// are added.
    /// </summary>
    private float _currentLength; // tracking the current length of the tunnel since we add new walls as we go
    public bool TimerActive = true;

    [Header("Curves")]
    public AnimationCurve CurveStop;
    public AnimationCurve CurveStart;
    private float _curveProgress = 0;
    /// <summary>
    /// Speed before braking; the curves scale between 0 and this value.
    /// </summary>
    private float _baseVelocity; // stored seperately because we're going to pull it to 0 and back
    private bool _isStopping = false; // flag for easy update switching
    private bool _isStarting = false;
    public WallSection FillerWall;

    [Header("Environment")]
    public List<WallSection> PrefabWalls = new List<WallSection>(); // just to populate the pool
    private Vector3 _dumpPoint = new Vector3(0f,-1000f,0f);
    private List<WallSection> _poolWalls = new List<WallSection>(); // walls waiting to be included in the set
    private List<WallSection> _activeWalls = new List<WallSection>(); // walls in the set
    public List<SubwayCarStation> PoolStations = new List<SubwayCarStation>();
    private List<SubwayCarStation> _activeStations = new List<SubwayCarStation>();

    [Header("Events")]
    public UnityEvent ArrivedAtStation;
    public UnityEvent StoppedAtStation;
    public UnityEvent ResumedFromStation;

    void Start()
    {
        foreach (var t in PrefabWalls)
        {
            // Ten instances of each prefab make the pool that pieces are drawn from and returned
            // to.
            for (int i = 0; i < 10; i++)
            {
                var gO = Instantiate(t.gameObject);
                _poolWalls.Add(gO.GetComponent<WallSection>());
            }
        }

        MathN.Shuffle(_poolWalls);

        _baseVelocity = _velocityKMH;

        // A very long first timer keeps the car running for a long time before the first station.
        SetNewStationTimer(10000f);

        PlaceFirstWall();
    }
    
    // helper functions
    public void SetNewStationTimer(float time)
    {
        TimeToNextStation = time;

        _stationTimer = TimeToNextStation;
    }
    
    void Update()
    {
        // The timer runs before the move so a station set up this frame brakes from the same frame
        // on.
        UpdateTimer();
        
        MovePath();
        UpdatePath();
        
        if(_isStopping)
        {
            CarDecelerate();
        }

        if(_isStarting)
        {
            CarAccelerate();
        }

        if(Input.GetKeyDown(KeyCode.S))
        {
            StartCar();
        }
    }

    void UpdateTimer()
    {
        if (!TimerActive)
            return;

        _stationTimer -= Time.deltaTime;

        if (_stationTimer < 0)
        {
            _stationTimer = TimeToNextStation;
            ArrivedAtStation.Invoke();
            StationSetup();
        }
    }

    void MovePath()
    {
        // the concept here is to move the world around the train, based on train speed
        var moveDist = _velocityMS * Time.deltaTime;

        _currentLength -= moveDist;

        for (int i = _activeWalls.Count - 1; i >= 0; i--)
        {
            _activeWalls[i].transform.position += new Vector3(0,0,-moveDist); // recenter to the track

            // once we've passed it completely, add to the reserves
            if(_activeWalls[i].transform.position.z < _activeWalls[i].Length * -1.75f)
            {
                _activeWalls[i].transform.position = _dumpPoint;
                _poolWalls.Add(_activeWalls[i]);
                _activeWalls.RemoveAt(i);
            }
        }

        for(int i = _activeStations.Count - 1; i >= 0; i--)
        {
            _activeStations[i].transform.position += new Vector3(0,0,-moveDist); 

            // The filler wall moves together with the newest station so the gap before it stays
            // closed.
            if(i == _activeStations.Count - 1)
            {
                FillerWall.transform.position += new Vector3(0,0,-moveDist); 
            }

            if(_activeStations[i].transform.position.z < _activeStations[i].Length * -1.75f)
            {
                _activeStations[i].transform.position = _dumpPoint;
                PoolStations.Add(_activeStations[i]);
                _activeStations.RemoveAt(i);

                // With no station left, the filler goes back to the dump point as well.
                if(_activeStations.Count == 0)
                {
                    FillerWall.transform.position = _dumpPoint;
                }
            }
        }
    }

    void UpdatePath()
    {
        // manage adding a station

        // if we are beyond the station distance bring in the next station
        if (_poolWalls.Count > 0 && _poolWalls[0].Length + _currentLength > _distRemaining && !_addedStationThisCycle)
        {
            // fit a custom wall in between the revealed station and current position
            FillerWall.gameObject.transform.localScale = new Vector3(7f, 7f, _distRemaining - _currentLength);
            FillerWall.gameObject.transform.position = new Vector3(0f, 0f, _currentLength);

            // The tunnel end jumps to the station distance so the station sits where the timer
            // runs out.
            _currentLength = _distRemaining;
            AddStation();
            _addedStationThisCycle = true;
        }
            else if (_currentLength < NewWallCutoff)
        {
            AddWall();
        }
    }

    public void StartCar()
    {
        _isStarting = true;
    }

    void CarDecelerate()
    {
        _curveProgress += Time.deltaTime;

        var speed = CurveStop.Evaluate(_curveProgress);

        _velocityKMH = Mathf.Lerp(0, _baseVelocity, speed);

        // take last frame of curve
        if(_curveProgress >= CurveStop.keys[CurveStop.keys.Length - 1].time)
        {
            _isStopping = false;
            
            StoppedAtStation.Invoke();

            _curveProgress = 0;
        }
    }

    void CarAccelerate()
    {
        _curveProgress += Time.deltaTime;

        var speed = CurveStart.Evaluate(_curveProgress);

        _velocityKMH = Mathf.Lerp(0, _baseVelocity, speed);

        // take last frame of curve
        if(_curveProgress >= CurveStart.keys[CurveStart.keys.Length - 1].time)
        {
            _isStarting = false;

            ResumedFromStation.Invoke();

            _curveProgress = 0;
            TimerActive = true;
            
            // The timer restarts and the station flag clears only after the car is back at full
            // speed.
            _stationTimer = TimeToNextStation;
            _addedStationThisCycle = false;
        }
    }

    void StationSetup()
    {
        TimerActive = false; // turn off the timer since we're stopping
        
        _isStopping = true;

        _curveProgress = 0;
        // Braking starts from the current speed, which becomes the speed to return to.
        _baseVelocity = _velocityKMH;
    }

    void PlaceFirstWall()
    {
        // The first wall is centered on the origin, so the tunnel end starts at half its length.
        _poolWalls[0].transform.position = new Vector3(0f, 0f, -(_poolWalls[0].Length / 2f));
        
        _activeWalls.Add(_poolWalls[0]);
        _poolWalls.RemoveAt(0);

        _currentLength = _activeWalls[0].Length / 2f;
    }

    void AddWall()
    {
        // When the pool is empty no wall is added and the tunnel stops growing until pieces come
        // back.
        if (_poolWalls.Count == 0)
                return;

        _poolWalls[0].transform.position = new Vector3(0f, 0f, _currentLength);

        _activeWalls.Add(_poolWalls[0]);
        _currentLength += _poolWalls[0].Length;
        _poolWalls.RemoveAt(0);
    }

    void AddStation()
    {
        // Assumes a station is waiting in the pool; an empty pool throws.
        PoolStations[0].transform.position = new Vector3(0f, 0f, _currentLength);
        _activeStations.Add(PoolStations[0]);
        _currentLength += PoolStations[0].Length;
        PoolStations.RemoveAt(0);
    }
}
