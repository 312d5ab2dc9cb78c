/*
 * Drives a timed test run of up to six sequences, each repeated for a set number of trials, and
 * manages its UI, scene conditions and scoring. A trial starts through GetReadyForNextSequence,
 * which counts down a pause and then calls StartSequence. FixedUpdate counts the trial's seconds
 * down and, at zero, opens either the inter-trial popup or, after autoBest has scored the trials,
 * the choose-best popup. Keys handled in Update, or UI calls, lead from those popups to
 * checkSuivant, which marks the trial in Done and starts the next trial, the next sequence (in
 * order or drawn at random), or StopTest, which computes and shows the results. Progress lives in
 * currentSequence and currentEssai (both 1-based) and in the flags testOn, start, fini,
 * recommencer and rand, with stored data kept in the DataManager and Threads singletons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using LorreNix.MotionPlatformPackage;
using UnityEngine.UI.Extensions;
using HCIKonstanz.Colibri;

public class SequenceTest : MonoBehaviour
{

    /// <summary>
    /// Set in Awake. When a second instance wakes, only its component is destroyed, so this
    /// reference stays on the first one.
    /// </summary>
    public static SequenceTest instance = null;

    /// <summary>
    /// Trial length in seconds. While no trial runs, FixedUpdate reparses it from dureeSequence,
    /// clamps negative values to 0, and copies it into timerSequence and DataManager.
    /// </summary>
    public int sequence = 30;

    /// <summary>
    /// Both are 1-based: sequence 1..6 and trial 1..nbEssai. Every array access elsewhere subtracts
    /// 1.
    /// </summary>
    public int currentSequence;
    public int currentEssai;

    /// <summary>
    /// Seconds left in the running trial. FixedUpdate counts it down and ends the trial once it is
    /// at or below 0.
    /// </summary>
    public float timerSequence;
    /// <summary>
    /// True from StartSequence until the countdown ends or the test is stopped. FixedUpdate counts
    /// down only while it is set, and Update recalibrates the height only while it is clear.
    /// </summary>
    public bool testOn;
    public bool sequenceOn;

    public Button lancement, again, ondel, polaire, stato;
    public GameObject export, stop;
    public Dropdown essai;
    public GameObject stato1, stato2, stato3, stato4, stato5, stato6;

    public int indexPP;
    public PlatformsPanel pp;
    public EllipseDeConfiance el;
    public SOT synth;
    public Text timer;
    public InputField time, timePause, dureeSequence;

    public GameObject EnCours, Current, PanelSequence, PanelFullSOT, PanelSwitch, PanelFullSequence, PanelOption,
        PanelBigPlateforme, ButtonStato, ButtonSynth, ButtonSequ, PanelParametre, PanelLicense;
    public Dropdown sequAgain;

    public InputField tailleInput;
    /// <summary>
    /// Subject height in centimetres, taken from the camera height or from tailleInput, with 160 as
    /// the fallback.
    /// </summary>
    public float taille;

    public UnityEngine.Events.UnityEvent Choosebest;

    // false : la sequence (i+1) n'a pas encore était faites, ou l'essai n'est pas encore fait
    public bool[][] Done;
    public Polaire pol;
    public Ondelette ond;
    public StatoStabilo ss;
    public bool modeCasque;
    public Camera cam;
    public GameObject blackCam;
    public GameObject cabine, envi;

    public ResetView rv;

    public AudioSource close, open;

    public Button choix1, choix2, choix3;
    /// <summary>
    /// Set by chooseBest. For an index from 0 to 2, exactly one of the three is true.
    /// </summary>
    public bool best1, best2, best3;

    public UILineRenderer firstStato, secondStato, thirdStato;

    public GameObject PopUp_ChooseBest, PopUp_InterEssai, PopUp_Pause;

    /// <summary>
    /// fini is set by StopTest and cleared by StartSequence. start is set in
    /// GetReadyForNextSequence and cleared by Initialize, SpecialInitialize and StopTest. Update
    /// launches from the joystick only while both are false.
    /// </summary>
    public bool fini, start;

    public Toggle casque, random;

    public Text bestScore1, bestScore2, bestScore3;
    public GameObject bestScore1Stato, bestScore2Stato, bestScore3Stato;

    /// <summary>
    /// recommencer is true during a rerun of one sequence picked in sequAgain and changes how
    /// checkSuivant, checkFirst, changeTextFin and SetEnvironnement behave. rand is set by
    /// randomStart.
    /// </summary>
    public bool recommencer, rand;

    /// <summary>
    /// Last sequence number drawn in random order, reset to 0 by Initialize. SetEnvironnementRand
    /// compares it to choose which audio clip plays.
    /// </summary>
    public float lastRand;


    /// <summary>
    /// Total pause before each trial, in real-time seconds. It is split into three equal steps for
    /// the 3-2-1 countdown.
    /// </summary>
    public float tempsDePause;

    public Button polar, wavelet, statok;

    /// <summary>
    /// 1-based trial chosen by chooseBest, 0 before any choice. The left and right keys in Update
    /// step from it.
    /// </summary>
    public int bestIndex;

    public SaveImage si;

    public Button nextSeq, endSeq;

    public GameObject popUp_wait, popUp_Sending;
    
    public GameObject rear1, rear2, rear3;

    public GameObject gestionPlateforme, gestionPlateforme2, gestionPlateforme3;
    public GPManager gp;

    public GameObject StratButton, COGButton;
    public GameObject boutonChute, boutonChute2;

    private float lastTrialScore;

    private void Start()
    {
        testOn = false;
        rand = false;
        recommencer = false;
        fini = false;

        // The countdown starts from the inspector value until FixedUpdate reparses dureeSequence.
        timerSequence = sequence;

        this.dureeSequence.text = sequence.ToString();

        // Default height shown in the field. calibrationTaille below overwrites it when the camera
        // is high enough.
        tailleInput.text = 160.ToString();

        stato1 = DataManager.instance.getStato1();
        stato2 = DataManager.instance.getStato2();
        stato3 = DataManager.instance.getStato3();
        stato4 = DataManager.instance.getStato4();
        stato5 = DataManager.instance.getStato5();
        stato6 = DataManager.instance.getStato6();

        // The six stato objects stay hidden until StartSequence shows the current one or StopTest
        // shows them all.
        AllStatoOff();

        indexPP = 0;
        pp = this.GetComponent<PlatformsPanel>();
        pp.index = 0;
        el = this.GetComponent<EllipseDeConfiance>();
        el.index = 0;

        // One row per sequence and one flag per trial, sized from DataManager. Initialize clears
        // the same bounds.
        Done = new bool[DataManager.instance.getNbSequence()][];

        for (int i = 0; i < DataManager.instance.getNbSequence(); i++)
        {
            Done[i] = new bool[DataManager.instance.getNbEssai()];
            for (int j = 0; j < DataManager.instance.getNbEssai(); j++)
            {
                Done[i][j] = false;
            }
        }

        // Copied again on every frame in Update, so a later change in BuildSelector is picked up.
        modeCasque = BuildSelector.instance.modeCasque;

        synth = this.GetComponent<SOT>();

        PanelSwitch.SetActive(false);
        PanelOption.SetActive(false);

        lastRand = 0;

        bestIndex = 0;

        calibrationTaille();

        // The next button shows first. changeTextFin swaps it for the end button on the final
        // sequence or during a rerun.
        endSeq.gameObject.SetActive(false);
        nextSeq.gameObject.SetActive(true);
    }

    public void AllStatoOff()
    {
        stato1.SetActive(false);
        stato2.SetActive(false);
        stato3.SetActive(false);
        stato4.SetActive(false);
        stato5.SetActive(false);
        stato6.SetActive(false);
    }

    /// <summary>
    /// Replaces Done with six rows of newSize flags, all false, so any recorded progress is
    /// dropped. The row count is fixed at six, matching the sequences SetEnvironnement handles.
    /// </summary>
    public void changeSize (int newSize)
    {
       Done = null;
       Done = new bool[6][];

       for (int i = 0; i < 6; i++)
        {
            Done[i] = new bool[newSize];
            for (int j = 0; j < newSize; j++)
            {
                Done[i][j] = false;
            }
        }
    }

    /// <summary>
    /// Keeps a single instance. If the static is empty or already points here, this component takes
    /// it; otherwise only this component is removed and its GameObject stays.
    /// </summary>
    void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Runs each frame. It refreshes headset mode and the status panels, keeps the height field and
    /// calibration in step with the camera, and maps joystick and keyboard keys onto the launch,
    /// popup and recenter actions.
    /// </summary>
    private void Update()
    {
        modeCasque = BuildSelector.instance.modeCasque;

        // In headset mode the strategy and COG buttons are hidden. Nothing in this method shows
        // them again.
        if(modeCasque)
        {
            StratButton.SetActive(false);
            COGButton.SetActive(false);
        }


        DataManager.instance.activeLineRenderer(modeCasque);

        goodUI();

        // Camera height in whole centimetres. Any floor(y * 100) above 1 hides the height field
        // and its grandparent panel; for example, y = 0.005 gives floor(0.5) = 0 and keeps them
        // shown.
        if (cam != null && Mathf.Floor(cam.transform.position.y * 100) > 1)
        {
            tailleInput.gameObject.SetActive(false);
            tailleInput.transform.parent.parent.gameObject.SetActive(false);
        }
        else
        {
            tailleInput.gameObject.SetActive(true);
            tailleInput.transform.parent.parent.gameObject.SetActive(true);
        }

        if (cam != null)
        {
            // Above 50 cm the height is recalibrated every frame, but not while a trial runs, so
            // taille stays fixed during a trial.
            if (Mathf.Floor(cam.transform.position.y * 100) > 50 && !testOn)
            {
                calibrationTaille();
            }
        }

        // Joystick button 0 starts a full run: reset, then the first trial, closing the parameter
        // panel.
        if (!fini && !start && Input.GetKeyDown("joystick button 0"))
        {
            Initialize();
            StartFirstSequence();
            PanelParametre.SetActive(false);

            gp.RefreshInput();
        }

        // Choose-best popup keys. Button 0 or space advances at once through checkSuivant, button
        // 1 or AltGr reruns every trial of the sequence, button 3 or LeftAlt toggles the fall
        // mark, and buttons 4/5 or the arrow keys move the best-trial choice.
        if (PopUp_ChooseBest.activeSelf)
        {
            if(Input.GetKeyDown("joystick button 0") || Input.GetKeyDown("space"))
            {
                delay(0);

                resetColor();
            } else if (Input.GetKeyDown("joystick button 1") || Input.GetKeyDown(KeyCode.AltGr))
            {
                ReStartSequence();
            } else if (Input.GetKeyDown("joystick button 3") || Input.GetKeyDown(KeyCode.LeftAlt))
            {
                PatientChute();
                changeColorButton();
            } else if (Input.GetKeyDown("joystick button 4") || Input.GetKeyDown("left"))
            {
                if(bestIndex == 1)
                {
                    bestIndex = DataManager.instance.nbEssais + 1;
                }
                // Left wraps backwards: bestIndex is 1-based, so bestIndex 1 becomes the trial
                // count plus one, and with three trials (4 - 2) % 3 = 2 selects the third trial.
                // For bestIndex 2 it gives 0, and for 3 it gives 1.
                chooseBest((bestIndex - 2) % DataManager.instance.nbEssais);
                
            }
            else if (Input.GetKeyDown("joystick button 5") || Input.GetKeyDown("right"))
            {
                // Right wraps forwards. Because bestIndex is 1-based, bestIndex % nbEssais is the
                // next 0-based trial; with three trials, 1 gives 1, 2 gives 2, and 3 gives 0, back
                // to the first.
                chooseBest((bestIndex) % DataManager.instance.nbEssais);
            }
        }

        // Same keys for the inter-trial popup, except that button 1 or AltGr repeats only the
        // current trial.
        if(PopUp_InterEssai.activeSelf)
        {
            if(Input.GetKeyDown("joystick button 0") || Input.GetKeyDown("space"))
            {
                delay(0);

                resetColor();
            } else if (Input.GetKeyDown("joystick button 1")  || Input.GetKeyDown(KeyCode.AltGr))
            {
                ReStartTrial();
            } else if (Input.GetKeyDown("joystick button 3") || Input.GetKeyDown(KeyCode.LeftAlt))
            {
                PatientChute();
                changeColorButton();
            } 
        }

        // start
        if(Input.GetKeyDown("joystick button 7"))
        {
            // Button 7 recentres the view on the platform anchor for the current axis input, at
            // any time.
            StartCoroutine(rv.SpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x,pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));
        }

    }

    /// <summary>
    /// Runs on the fixed step. While idle it reads the trial duration; during a trial it shows and
    /// counts down the timer, and at zero it closes the trial, opens the matching popup, loads the
    /// traces and sets the scene for what follows.
    /// </summary>
    private void FixedUpdate()
    {

        if (!testOn)
        {
            // Empty text or a lone minus sign, as left mid-typing, is skipped and the last parsed
            // duration stays.
            if (dureeSequence.text != string.Empty && dureeSequence.text != "-")
            {
                // Reparsed on every fixed step while idle, so an edit takes effect for the next
                // trial.
                sequence = int.Parse(dureeSequence.text);
                if (sequence < 0)
                {
                    sequence = 0;
                    dureeSequence.text = "0";
                }

                timerSequence = sequence;
                DataManager.instance.setTempsSequence(sequence);
            }
        }
        else if (testOn)
        {
            UpdateTimer(timerSequence);

            if (timerSequence <= 0)
            {
                // At the time limit the cursor for this sequence is switched off, the timer is
                // restored for the next trial, and acquisition stops.
                DataManager.instance.activationCursor(currentSequence, false);

                sequenceOn = false;
                timerSequence = sequence;
                pp.statoAcquisitionON = false;

                // Any trial but the last opens the inter-trial popup. The last one opens the
                // choose-best popup instead.
                if (currentEssai != DataManager.instance.getNbEssai())
                {
                    PopUp_InterEssai.SetActive(true);

                    // In headset mode the trace just recorded is copied into the slot for this
                    // trial number. Trial 3, and any higher number, goes to the third slot.
                    if(modeCasque)
                    {
                        if(currentEssai == 1)
                        {
                            firstStato.Points = DataManager.instance.getCasqueData(currentSequence).ToArray();
                        } else if (currentEssai == 2)
                        {
                            secondStato.Points = DataManager.instance.getCasqueData(currentSequence).ToArray();
                        } else
                        {
                            thirdStato.Points = DataManager.instance.getCasqueData(currentSequence).ToArray();
                        }
                    }
                }
                else
                {

                    // autoBest runs before the popup opens, so the scores and the preselected
                    // trial are already in place.
                    autoBest();

                    PopUp_ChooseBest.SetActive(true);
                    changeTextFin();

                    // The second slot shows for two or three trials, the third only for three.
                    choix2.transform.parent.gameObject.SetActive((DataManager.instance.getNbEssai() == 2) || (DataManager.instance.getNbEssai() == 3));
                    choix3.transform.parent.gameObject.SetActive(DataManager.instance.getNbEssai() == 3);

                    // Off the headset, all three slots load raw data for trials 1 to 3, whatever
                    // the trial count.
                    if (!modeCasque)
                    {
                        firstStato.Points = DataManager.instance.getRawData(currentSequence, 1).ToArray();
                        secondStato.Points = DataManager.instance.getRawData(currentSequence, 2).ToArray();
                        thirdStato.Points = DataManager.instance.getRawData(currentSequence, 3).ToArray();
                    }
                    else
                    {
                        if (currentEssai == 1)
                        {
                            firstStato.Points = DataManager.instance.getCasqueData(currentSequence).ToArray();
                        } else if(currentEssai == 2)
                        {
                            secondStato.Points = DataManager.instance.getCasqueData(currentSequence).ToArray();
                        } else
                        {
                            thirdStato.Points = DataManager.instance.getCasqueData(currentSequence).ToArray();
                        }
                    }
                }



                // Stops the countdown. The next trial starts only through checkSuivant or a
                // restart.
                testOn = false;

                // In ordered mode the scene for what follows is set now, while the popup is open:
                // the next sequence after a sequence's last trial, otherwise the same one. After
                // sequence 6 the value 7 matches no case. During a rerun the sequence stays the
                // same, and in random mode StartSequence sets the scene instead.
                if (!rand)
                {
                    if (currentEssai == DataManager.instance.getNbEssai() && !recommencer)
                    {
                        SetEnvironnement(currentSequence + 1);
                    }
                    else if (!recommencer)
                    {
                        SetEnvironnement(currentSequence);
                    }
                    else
                    {
                        SetEnvironnement(currentSequence);
                    }
                }
            }
            else
            {
                // Inside FixedUpdate, Time.deltaTime is the fixed time step, so the countdown
                // follows the fixed-step clock.
                timerSequence -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Starts the background calculation for sequence index, using the rerun variant when
    /// recommencer is set. For every sequence except the first, it first waits 0.1 s of real time.
    /// </summary>
    private IEnumerator checkFirst(int index)
    {
        if (index != 1 )
        {
            yield return new WaitForSecondsRealtime(0.1f);
        }

        if(recommencer)
        {
            Threads.instance.startSpecialCalcThread(index);
        } else
        {
            Threads.instance.startCalcThread(index);
        }


    }

    /// <summary>
    /// Reruns one sequence picked in sequAgain, whose value is 0-based, so value 2 means sequence
    /// 3. It clears that sequence's data and flags through SpecialInitialize, clears its three fall
    /// marks, sets its scene at once, and starts trial 1 after the pause.
    /// </summary>
    public void StartSequenceDropdown()
    {
        // With recommencer set, checkSuivant ends the test after this sequence instead of moving
        // on.
        currentSequence = sequAgain.value + 1;
        recommencer = true;

        pp.ClearData(sequAgain.value+1);
        SpecialInitialize();

        StartCoroutine(GetReadyForNextSequence(sequAgain.value + 1, 1));

        DataManager.instance.setChute(sequAgain.value + 1, 1, false);
        DataManager.instance.setChute(sequAgain.value + 1, 2, false);
        DataManager.instance.setChute(sequAgain.value + 1, 3, false);

        SetEnvironnement(currentSequence);
    }

    /// <summary>
    /// Shows the pause popup counting 3, 2, 1 over three equal real-time waits; tempsDePause 6
    /// gives 2 s each. It then starts the trial and, two frame ends later, stores the platform
    /// position as that trial's start position.
    /// </summary>
    public IEnumerator GetReadyForNextSequence(int index, int essai)
    {
        
        // start is set for the very first trial, for a rerun and in random order (whose first
        // trial may be any sequence). Update checks it together with fini to block a second
        // launch from the joystick.
        if( (index == 1 && essai == 1) || recommencer || rand)
        {
            start = true;
        }

        PopUp_Pause.SetActive(true);
        UpdatePauseTimer(3.0f);
        yield return new WaitForSecondsRealtime(tempsDePause / 3.0f);
        UpdatePauseTimer(2.0f);
        yield return new WaitForSecondsRealtime(tempsDePause / 3.0f);
        UpdatePauseTimer(1.0f);
        yield return new WaitForSecondsRealtime(tempsDePause / 3.0f);
        PopUp_Pause.SetActive(false);

        StartSequence(index, essai);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        print("index courant == " + currentSequence);
        print("essai courant == " + currentEssai);

        // Flat index, with trials grouped by sequence: sequence 2, trial 3 with three trials gives
        // 1 * 3 + 2 = 5. Initialize sizes the array to six times nbEssai.
        COGalignment.instance.startPostion[(currentSequence - 1) * DataManager.instance.getNbEssai() + (currentEssai - 1)] = pp.currentposition();

    }

    /// <summary>
    /// Ordered runs begin at sequence 1, trial 1. Random runs go through randomStart, which also
    /// calls Initialize.
    /// </summary>
    public void StartFirstSequence()
    {
        if (!rand)
        {
            StartCoroutine(GetReadyForNextSequence(1, 1));
        }
        else
        {
            randomStart();
        }

        // The polar and wavelet buttons stay hidden until StopTest shows them again outside
        // headset mode.
        polaire.gameObject.SetActive(false);
        ondel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts one trial. It locks the setup controls, switches to the sequence panel, recentres,
    /// records the sequence and trial, and sets testOn so FixedUpdate begins the countdown.
    /// pp.ChangePP selects where this trial's data goes.
    /// </summary>
    public void StartSequence(int index, int essai)
    {
        lancement.interactable = false;
        again.interactable = false;
        ondel.interactable = false;
        polaire.interactable = false;
        stato.interactable = false;
        this.essai.interactable = false;

        PanelSequence.SetActive(true);
        PanelFullSOT.SetActive(false);

        PanelFullSequence.SetActive(false);

        // Clearing fini lets goodUI show the running-status panel again.
        fini = false;
        StartCoroutine(rv.FirstSpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));

        DataManager.instance.DisabledEllipse();

        currentSequence = index;
        currentEssai = essai;

        testOn = true;
        EnCours.SetActive(true);

        // Shows this sequence's stato. The others keep their current state.
        ActiveCurrentStato();

        pp.ChangePP(index, essai);
        pp.statoAcquisitionON = true;

        // ON force le recalcul de la polaire et de l'ondelette
        Threads.instance.finThreadsPolaire[index - 1] = false;
        Threads.instance.finThreadsOndelette1[index - 1] = false;
        Threads.instance.finThreadsOndelette2[index - 1] = false;
        Threads.instance.PolalreadyDrawn[index - 1] = false;
        Threads.instance.OndalreadyDrawn[index - 1] = false;

        // Random order sets the scene here, as the trial begins, because FixedUpdate skips
        // SetEnvironnement while rand is set.
        if (rand)
        {
            SetEnvironnementRand(currentSequence);
        }

        PanelOption.SetActive(false);
        PanelSwitch.SetActive(false);

    }

    /// <summary>
    /// Resets everything before a full run. It clears the run flags, recentres, resets the polar
    /// distances, every Done flag and fall mark, the threads and stored data, recalibrates and
    /// stores the height, hides all statos, and resizes the start-position array.
    /// </summary>
    public void Initialize()
    {
        start = false;
        recommencer = false;
        StartCoroutine(rv.SpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));

        currentSequence = 1;
        currentEssai = 1;
        pol.maxDistanceInitialize();

        for (int i = 0; i < DataManager.instance.getNbSequence(); i++)
        {
            for (int j = 0; j < DataManager.instance.getNbEssai(); j++)
            {
                Done[i][j] = false;
                DataManager.instance.setChute(i + 1, j + 1, false);
            }
        }
        resetColor();

        Threads.instance.Reset();

        DataManager.instance.clear();

        calibrationTaille();

        // Within this class, the height is stored only here, after calibration, so later camera or
        // field changes do not reach the run's data.
        DataManager.instance.setTaille(taille);

        tailleInput.text = taille.ToString();

        AllStatoOff();

        lastRand = 0;

        PanelLicense.SetActive(false);

        // Six sequences times the trial count, matching the flat index used in
        // GetReadyForNextSequence.
        COGalignment.instance.startPostion = new Vector2[DataManager.instance.getNbEssai()*6];

    }

    /// <summary>
    /// Resets only the sequence chosen in sequAgain (0-based): its polar distance, its Done row and
    /// its thread state. Its fall marks are cleared by StartSequenceDropdown.
    /// </summary>
    public void SpecialInitialize()
    {
        start = false;
        StartCoroutine(rv.FirstSpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));

        pol.maxDistanceInitializeOne(sequAgain.value);

        for (int i = 0; i < DataManager.instance.getNbEssai(); i++)
        {
            Done[sequAgain.value][i] = false;
        }

        Threads.instance.SpecialReset(sequAgain.value);
    }

    /// <summary>
    /// Sets taille from the camera when it is above 50 cm; otherwise from the text field, with 160
    /// for any value out of range.
    /// </summary>
    public void calibrationTaille()
    {
        if (cam != null && Mathf.Floor(cam.transform.position.y * 100) > 50)
        {
            // For example, y = 1.52 m gives floor(152) + 10.85 = 162.85, which shows as 162 and
            // locks the field. Results outside 30..300 fall back to 160.
            taille = Mathf.Floor(cam.transform.position.y * 100) + 10.85f;
            if (taille < 30 || taille > 300)
            {
                taille = 160;
            }
            tailleInput.text = Mathf.FloorToInt(taille).ToString();
            tailleInput.interactable = false;
        } else
        {
            tailleInput.interactable = true;

            // Without a high camera the typed value is used. Unparsable text, zero, negatives and
            // values above 300 fall back to 160: "abc" or "350" gives 160, while "175.5" stays
            // 175.5.
            bool verif = float.TryParse(tailleInput.text, out taille);

            if (taille == 0 || !verif)
            {
                taille = 160;
            }
            else if (taille < 0 || taille > 300)
            {
                taille = 160;
            }
        }
    }

    /// <summary>
    /// Ends the run. It closes the popup, restores the normal scene and the setup controls, shows
    /// all six statos, draws the ellipses, runs the synthesis, and starts the result computations
    /// in SaveImage, the strategy analysis and the COG alignment.
    /// </summary>
    public void StopTest()
    {

        // The polar and wavelet buttons come back only outside headset mode.
        if(!pp.modeCasque)
        {
            polaire.gameObject.SetActive(true);
            ondel.gameObject.SetActive(true);
        }

        // With start cleared and fini set, the joystick launch in Update stays blocked until
        // StartSequence clears fini again.
        start = false;

        fini = true;
        PopUp_ChooseBest.SetActive(false);
        goNormal();

        testOn = false;
        lancement.interactable = true;
        again.interactable = true;
        ondel.interactable = true;
        polaire.interactable = true;
        stato.interactable = true;
        essai.interactable = true;
        casque.interactable = true;

        stato1.SetActive(true);
        stato2.SetActive(true);
        stato3.SetActive(true);
        stato4.SetActive(true);
        stato5.SetActive(true);
        stato6.SetActive(true);

        timer.text = GlobalFunctions.Localize("Temps Restant = ", "Remaining Time = ");
        time.text = 0.ToString();
        pp.statoAcquisitionON = false;

        Ellipses();
        DataManager.instance.EnabledEllipse();

        synth.Synthese();

        dureeSequence.readOnly = false;
        tailleInput.readOnly = false;

        sequenceOn = false;
        timerSequence = sequence;

        PanelSequence.SetActive(false);
        PanelFullSequence.SetActive(false);
        PanelFullSOT.SetActive(true);
        PanelSwitch.SetActive(true);
        PanelOption.SetActive(true);

        ButtonStato.SetActive(true);
        ButtonSynth.SetActive(true);
        ButtonSequ.SetActive(true);


        StartCoroutine(rv.SpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));

        // The wavelet and stato displays are refreshed after a short real-time delay.
        StartCoroutine(SpecialDisplay());

        si.calcAllStato();
        StartCoroutine(si.calcSot());
        StartCoroutine(si.calcEssais());
        StartCoroutine(si.calcStrat());
        StartCoroutine(si.calcCOG());
        StrategyAnalysis.instance.calcMovementStrategy();
        COGalignment.instance.displayCOGAlignment();

        // The wait popup is hidden now and again when SpecialDisplay finishes.
        popUp_wait.SetActive(false);
    }

    /// <summary>
    /// Waits 0.5 s of real time, then redraws the wavelet and stato views and hides the wait popup.
    /// </summary>
    IEnumerator SpecialDisplay()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        ond.display();
        ss.changeStato();
        popUp_wait.SetActive(false);
    }

    /// <summary>
    /// (currentSequence - 1) % 6 maps sequences 1..6 to cases 0..5, and sequence 7 back to case 0.
    /// The C# remainder keeps the sign, so currentSequence 0 gives -1, reaches default and hides
    /// all six.
    /// </summary>
    private void ActiveCurrentStato()
    {

        switch ((currentSequence - 1) % 6)
        {
            case 0:
                stato1.SetActive(true);
                break;
            case 1:
                stato2.SetActive(true);
                break;
            case 2:
                stato3.SetActive(true);
                break;
            case 3:
                stato4.SetActive(true);
                break;
            case 4:
                stato5.SetActive(true);
                break;
            case 5:
                stato6.SetActive(true);
                break;
            default:
                stato1.SetActive(false);
                stato2.SetActive(false);
                stato3.SetActive(false);
                stato4.SetActive(false);
                stato5.SetActive(false);
                stato6.SetActive(false);
                break;
        }
    }


    /// <summary>
    /// Draws the confidence ellipse for each sequence from 1 up to getNumberSequence, inclusive.
    /// </summary>
    private void Ellipses()
    {
        for (int i = 1; i < Threads.instance.getNumberSequence() + 1; i++)
        {
            el.CalcAllAndDraw(i);
        }
    }

    /// <summary>
    /// Shows the remaining time rounded to whole seconds; for example, 12.6 s shows as 13.
    /// </summary>
    private void UpdateTimer(float val)
    {
        timer.text = GlobalFunctions.Localize("Temps Restant = ", "Remaining Time = ");
        time.text = Mathf.Round(val).ToString();
    }

    /// <summary>
    /// Shows the pause step. GetReadyForNextSequence passes 3, 2 and 1.
    /// </summary>
    private void UpdatePauseTimer(float val)
    {
        timePause.text = Mathf.Round(val).ToString();
    }

    private void ClearData()
    {
        pp.ClearReset();
    }

    /// <summary>
    /// Maps a 1-based sequence number to its stato object. Any other value returns null.
    /// </summary>
    public GameObject ReturnStato (int index)
    {
        switch (index)
        {
            case 1:
                return stato1;

            case 2:
                return stato2;

            case 3:
                return stato3;

            case 4:
                return stato4;

            case 5:
                return stato5;

            case 6:
                return stato6;

            default:
                return null;
        }
    }

    /// <summary>
    /// Toggles each fall button between white and light gray (200/255 on each channel), each one
    /// independently. resetColor sets both back to white.
    /// </summary>
    public void changeColorButton()
    {
        Color gray = new Color(200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f, 1);

        if (boutonChute.GetComponent<Image>().color == gray)
        {
            boutonChute.GetComponent<Image>().color = Color.white;
        } else
        {
            boutonChute.GetComponent<Image>().color = gray;
        }

        if (boutonChute2.GetComponent<Image>().color == gray)
        {
            boutonChute2.GetComponent<Image>().color = Color.white;
        }
        else
        {
            boutonChute2.GetComponent<Image>().color = gray;
        }
    }

    public void resetColor()
    {
        boutonChute.GetComponent<Image>().color = Color.white;
        boutonChute2.GetComponent<Image>().color = Color.white;
    }

    /// <summary>
    /// Flips the fall mark of the current trial and rescores it. When the choose-best popup is
    /// open, it also rewrites that trial's score label.
    /// </summary>
    public void PatientChute()
    {
        DataManager.instance.setChute(currentSequence, currentEssai, !DataManager.instance.getChute(currentSequence, currentEssai));
        if(DataManager.instance.getChute(currentSequence, currentEssai))
        {
            // A fall scores the trial as 0. Clearing the mark scores the trial again from its
            // recording.
            this.GetComponent<SOT>().equilibrium[currentSequence - 1][currentEssai - 1] = 0;

        } else
        {
            this.GetComponent<SOT>().CalculateEquilibrium(currentSequence - 1, currentEssai - 1);
        }

        // Only the current trial's label changes. In the choose-best popup currentEssai is the
        // last trial, so unmarking restores that trial's rounded score.
        if (PopUp_ChooseBest.activeSelf)
        {
            if (currentEssai == 1)
            {
                if (DataManager.instance.getChute(currentSequence, currentEssai))
                {
                    bestScore1.text = "Chute";
                }
                else
                {
                    bestScore1.text = Mathf.Round(lastTrialScore).ToString() + " %";
                }
            }
            else if (currentEssai == 2)
            {
                if (DataManager.instance.getChute(currentSequence, currentEssai))
                {
                    bestScore2.text = "Chute";
                }
                else
                {
                    bestScore2.text = Mathf.Round(lastTrialScore).ToString() + " %";
                }
            }
            else if (currentEssai == 3)
            {
                if (DataManager.instance.getChute(currentSequence, currentEssai))
                {
                    bestScore3.text = "Chute";
                }
                else
                {
                    bestScore3.text = Mathf.Round(lastTrialScore).ToString() + " %";
                }
            }
        }


    }

    /// <summary>
    /// Shows or hides the black overlay. It does nothing unless both cam and blackCam are assigned.
    /// </summary>
    public void goBlack(bool choice)
    {
        if (cam && blackCam)
        {
            blackCam.SetActive(choice);
        }
    }

    /// <summary>
    /// Turns flexible mode on the active motion platform controller on or off.
    /// </summary>
    public void goSmooth(bool choice)
    {
        MotionPlatform_Manager.GetActiveController().plateformFlexibleMode.SetFlexibleMode(choice);
    }

    /// <summary>
    /// Parenting cabine to the camera makes it follow the camera's movement. Passing false puts it
    /// back under envi.
    /// </summary>
    public void goSway (bool choice)
    {
        if(choice)
        {
            cabine.transform.parent = cam.gameObject.transform;
        } else
        {
            cabine.transform.parent = envi.gameObject.transform;
        }
    }

    /// <summary>
    /// Turns off the camera-following cabine, the overlay and flexible mode, but only when cam and
    /// blackCam are assigned. Otherwise nothing changes, flexible mode included.
    /// </summary>
    public void goNormal()
    {
        if (cam && blackCam)
        {
            goSway(false);
            goBlack(false);
            goSmooth(false);
        }
    }

    /// <summary>
    /// Scores each trial of the current sequence with CalculateEquilibrium, preselects the highest
    /// through chooseBest, and fills the score labels, writing "Chute" for trials with a fall mark.
    /// Ties go to the earlier trial: scores 70, 85, 85 select trial 2. Only one to three trials are
    /// handled; any other count leaves the choice and labels unchanged.
    /// </summary>
    public void autoBest()
    {
        int nbEssai = DataManager.instance.getNbEssai();
        float[] listSOT = new float[nbEssai];
        for (int i = 0; i < nbEssai; i++)
        {
            listSOT[i] = this.GetComponent<SOT>().CalculateEquilibrium(currentSequence - 1, i);
        }

        if (nbEssai == 1)
        {
            chooseBest(0);
            bestScore1.text = Mathf.Round(listSOT[0]).ToString() + " %";
            bestScore1Stato.SetActive(true);
            bestScore2Stato.SetActive(false);
            bestScore3Stato.SetActive(false);


            if (DataManager.instance.getChute(currentSequence, 1))
            {
                bestScore1.text = "Chute";
            }

        }
        else if (nbEssai == 2)
        {
            if (listSOT[0] >= listSOT[1])
            {
                chooseBest(0);
            }
            else
            {
                chooseBest(1);
            }
            bestScore1.text = Mathf.Round(listSOT[0]).ToString() + " %";
            bestScore2.text = Mathf.Round(listSOT[1]).ToString() + " %";
            bestScore1Stato.SetActive(true);
            bestScore2Stato.SetActive(true);
            bestScore3Stato.SetActive(false);

            if (DataManager.instance.getChute(currentSequence, 1))
            {
                bestScore1.text = "Chute";
            }

            if (DataManager.instance.getChute(currentSequence, 2))
            {
                bestScore2.text = "Chute";
            }
        }
        else if (nbEssai == 3)
        {
            if (listSOT[0] >= listSOT[1] && listSOT[0] >= listSOT[2])
            {
                chooseBest(0);
            }
            else if (listSOT[1] >= listSOT[0] && listSOT[1] >= listSOT[2])
            {
                chooseBest(1);
            }
            else
            {
                chooseBest(2);
            }


            bestScore1.text = Mathf.Round(listSOT[0]).ToString() + " %";
            bestScore2.text = Mathf.Round(listSOT[1]).ToString() + " %";
            bestScore3.text = Mathf.Round(listSOT[2]).ToString() + " %";
            bestScore1Stato.SetActive(true);
            bestScore2Stato.SetActive(true);
            bestScore3Stato.SetActive(true);

            if (DataManager.instance.getChute(currentSequence, 1))
            {
                bestScore1.text = "Chute";
            }

            if (DataManager.instance.getChute(currentSequence, 2))
            {
                bestScore2.text = "Chute";
            }

            if (DataManager.instance.getChute(currentSequence, 3))
            {
                bestScore3.text = "Chute";
            }
        }

        
        // lastTrialScore holds the score of the last trial of the sequence, not of the best one.
        // PatientChute shows it when a fall mark is removed in the choose-best popup.
        lastTrialScore = listSOT[nbEssai-1];
    }

    /// <summary>
    /// Marks 0-based trial index as best. Its button turns translucent green and its rear object
    /// shows, while the other buttons turn translucent black. The trial's raw data is stored as the
    /// sequence's good data, and bestIndex becomes index + 1.
    /// </summary>
    public void chooseBest(int index)
    {
        var colours = choix1.colors;
        colours.normalColor = (index+1) == 1 ? new Color(133.0f / 255.0f, 242.0f / 255.0f, 124.0f / 255.0f, 150.0f / 255.0f) : new Color(0.0f, 0.0f, 0.0f, 100.0f / 255.0f);
        choix1.colors = colours;
        best1 = (index+1) == 1;
        
        if(best1)
        {
            rear1.SetActive(true);
        } else
        {
            rear1.SetActive(false);
        }

        var colours2 = choix2.colors;
        colours2.normalColor = (index+1) == 2 ? new Color(133.0f / 255.0f, 242.0f / 255.0f, 124.0f / 255.0f, 150.0f / 255.0f) : new Color(0.0f, 0.0f, 0.0f, 100.0f / 255.0f);
        choix2.colors = colours2;
        best2 = (index+1) == 2;

        if (best2)
        {
            rear2.SetActive(true);
        }
        else
        {
            rear2.SetActive(false);
        }

        var colours3 = choix3.colors;
        colours3.normalColor = (index+1) == 3 ? new Color(133.0f / 255.0f, 242.0f / 255.0f, 124.0f / 255.0f, 150.0f / 255.0f) : new Color(0.0f, 0.0f, 0.0f, 100.0f / 255.0f);
        choix3.colors = colours3;
        best3 = (index+1) == 3;

        if (best3)
        {
            rear3.SetActive(true);
        }
        else
        {
            rear3.SetActive(false);
        }


        DataManager.instance.setGoodData(currentSequence, DataManager.instance.getRawData(currentSequence, index + 1));

        bestIndex = index + 1;
    }

    /// <summary>
    /// Advances after a popup, first waiting time seconds of real time. It starts the draw thread,
    /// marks the current trial done and closes both popups. Then it takes one of three paths: the
    /// last trial of sequences 1 to 5 in a full run, the last trial of sequence 6 or of a rerun, or
    /// an earlier trial, which just moves on to the next trial.
    /// </summary>
    public IEnumerator checkSuivant(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        
        Threads.instance.startDrawThread();
        Done[currentSequence - 1][currentEssai - 1] = true;

        PopUp_ChooseBest.SetActive(false);
        PopUp_InterEssai.SetActive(false);

        if (currentEssai == DataManager.instance.getNbEssai() && currentSequence != 6 && !recommencer)
        {
            // Good data is written first, then replaced by the trace in the chosen trial's slot,
            // so bestIndex decides what the sequence line shows in headset mode.
            if(modeCasque)
            {              
                DataManager.instance.getCasqueLineRenderer(currentSequence).Points = DataManager.instance.getGoodData(currentSequence).ToArray();

                if(bestIndex == 1)
                {
                    DataManager.instance.getCasqueLineRenderer(currentSequence).Points = firstStato.Points;
                }
                if (bestIndex == 2)
                {
                    DataManager.instance.getCasqueLineRenderer(currentSequence).Points = secondStato.Points;
                }
                if (bestIndex == 3)
                {
                    DataManager.instance.getCasqueLineRenderer(currentSequence).Points = thirdStato.Points;
                }
            } else
            {
                DataManager.instance.getPlateformsLineRenderer(currentSequence).Points = DataManager.instance.getGoodData(currentSequence).ToArray();
            }
            
            // Starts the calculations for the finished sequence and scores its best trial.
            StartCoroutine(checkFirst(currentSequence));
            this.GetComponent<SOT>().CalculateBestEquilibrium(currentSequence - 1);

            // Random order draws another unfinished sequence. Ordered runs move to trial 1 of the
            // next sequence.
            if (rand)
            {
                nextRandom();
            }
            else
            {
                currentEssai = 1;
                currentSequence++;
                StartCoroutine(GetReadyForNextSequence(currentSequence, currentEssai));
            }
        }
        else if ((currentEssai == DataManager.instance.getNbEssai() && currentSequence == 6) || (recommencer && currentEssai == DataManager.instance.getNbEssai()))
        {
            // Reached at the end of sequence 6 or of a rerun. It takes the same display and
            // scoring steps as the branch above.
            if (modeCasque)
            {
                DataManager.instance.getCasqueLineRenderer(currentSequence).Points = DataManager.instance.getGoodData(currentSequence).ToArray();

                if (bestIndex == 1)
                {
                    DataManager.instance.getCasqueLineRenderer(currentSequence).Points = firstStato.Points;
                }
                if (bestIndex == 2)
                {
                    DataManager.instance.getCasqueLineRenderer(currentSequence).Points = secondStato.Points;
                }
                if (bestIndex == 3)
                {
                    DataManager.instance.getCasqueLineRenderer(currentSequence).Points = thirdStato.Points;
                }
            }
            else
            {
                DataManager.instance.getPlateformsLineRenderer(currentSequence).Points = DataManager.instance.getGoodData(currentSequence).ToArray();
            } 
            
            this.GetComponent<SOT>().CalculateBestEquilibrium(currentSequence - 1);
            StartCoroutine(checkFirst(currentSequence));

            // Random order draws again, and nextRandom ends the test once every sequence is done.
            // Ordered runs and reruns end here.
            if (rand)
            {
                nextRandom();
            }
            else
            {
                StopTest();
            }
        }
        else
        {
            // Another trial of the same sequence follows after the pause.
            currentEssai++;
            StartCoroutine(GetReadyForNextSequence(currentSequence, currentEssai));
        }

    }

    /// <summary>
    /// While the test is not finished, headset mode shows Current and desktop mode shows EnCours.
    /// After StopTest both are hidden.
    /// </summary>
    public void goodUI()
    {
        if(modeCasque && !fini)
        {
            EnCours.SetActive(false);
            Current.SetActive(true);
        } else if(!modeCasque && !fini)
        {
            EnCours.SetActive(true);
            Current.SetActive(false);
        } else
        {
            EnCours.SetActive(false);
            Current.SetActive(false);
        }
    }

    /// <summary>
    /// Starts a random-order run. With int arguments Random.Range excludes the upper bound, so nb
    /// is 1..6.
    /// </summary>
    public void randomStart()
    {
        rand = true;

        Initialize();

        int nb = Random.Range(1, 7);


        StartCoroutine(GetReadyForNextSequence(nb, 1));

        // Set after the coroutine has run up to its first pause.
        lastRand = nb;
    }

    /// <summary>
    /// While checkEndRand reports unfinished work, draws sequence numbers 1..6 until it finds one
    /// whose first trial is not done, then starts it. Otherwise it ends the test.
    /// </summary>
    public void nextRandom()
    {
        if (!checkEndRand())
        {
            while (true)
            {
                int nb = Random.Range(1, 7);
                if (!Done[nb - 1][0])
                {
                    StartCoroutine(GetReadyForNextSequence(nb, 1));

                    lastRand = nb;
                    break;
                }
            }
        }
        else
        {
            StopTest();
        }
    }

    /// <summary>
    /// True only when all six sequences have their last trial marked done. The row count is fixed
    /// at six.
    /// </summary>
    public bool checkEndRand()
    {
        for (int i = 0; i < 6; i++)
        {
            if (!Done[i][DataManager.instance.getNbEssai() - 1])
            {
                return false;
            }

        }

        return true;

    }

    /// <summary>
    /// Repeats the current trial. It closes the popups, restores the current sequence's scene,
    /// clears this trial's fall mark and button colours, and starts the trial again after the
    /// pause.
    /// </summary>
    public void ReStartTrial()
    {
        PopUp_ChooseBest.SetActive(false);
        PopUp_InterEssai.SetActive(false);
        SetEnvironnement(currentSequence);
        DataManager.instance.setChute(currentSequence, currentEssai, false);
        resetColor();

        StartCoroutine(GetReadyForNextSequence(currentSequence, currentEssai));
    }

    public void ReStartSequence()
    {
        // Needed because, in ordered mode, FixedUpdate already set the next sequence's scene at
        // the end of the last trial.
        SetEnvironnement(currentSequence);

        PopUp_ChooseBest.SetActive(false);
        PopUp_InterEssai.SetActive(false);
        // Clears the fall marks for trials 1..nbEssai. The Done flags are left as they are.
        for (int i = 1; i <= DataManager.instance.getNbEssai(); i++)
            DataManager.instance.setChute(currentSequence, i, false);
        resetColor();

        StartCoroutine(GetReadyForNextSequence(currentSequence, 1));
    }

    /// <summary>
    /// Sets the scene for sequence 1..6 and recentres. Sequence 1 is normal, 2 adds the black
    /// overlay, 3 makes the cabine follow the camera, 4 turns on flexible mode, 5 combines overlay
    /// and flexible mode, and 6 combines the following cabine and flexible mode. Each case first
    /// calls goNormal, so no effect carries over; other numbers do nothing.
    /// </summary>
    public void SetEnvironnement(int sequence)
    {
        switch (sequence)
        {
            case 1:
                
                goNormal();
                StartCoroutine(rv.SpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));
                break;

            case 2:
                goNormal();
                goBlack(true);
                StartCoroutine(rv.SpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));

                // The close clip plays only when currentEssai equals the trial count, as it does
                // when called at the end of the previous sequence's last trial in ordered mode.
                if (currentEssai == DataManager.instance.getNbEssai())
                {
                    close.Play();
                }
                break;

            case 3:
                goNormal();
                goSway(true);
                StartCoroutine(rv.SpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));

                // The open clip also needs recommencer to be clear.
                if (currentEssai == DataManager.instance.getNbEssai() && !recommencer)
                {
                    open.Play();
                }
                break;

            case 4:
                goNormal();
                goSmooth(true);
                StartCoroutine(rv.SpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));
                break;

            case 5:
                goNormal();
                goBlack(true);
                goSmooth(true);
                StartCoroutine(rv.SpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));

                if (currentEssai == DataManager.instance.getNbEssai())
                {
                    close.Play();
                }
                break;

            case 6:
                goNormal();
                goSway(true);
                goSmooth(true);
                StartCoroutine(rv.SpecialRecenter(pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).x, pp.GetAnchorPosition(LorreNix.KFORCEPackage.KFORCE_Manager.Inputs.GetAxis()).y));

                if (currentEssai == DataManager.instance.getNbEssai() && !recommencer)
                {
                    open.Play();
                }
                break;
        }
    }

    /// <summary>
    /// Same scenes as SetEnvironnement, without recentering, because StartSequence has just started
    /// its own recenter. Audio clips play only on trial 1, depending on lastRand.
    /// </summary>
    public void SetEnvironnementRand(int sequence)
    {

        switch (sequence)
        {
            case 1:
                goNormal();

                if (currentEssai == 1)
                {
                    if (lastRand == 2 || lastRand == 5)
                    {
                        open.Play();
                    }
                }
                break;

            case 2:
                goNormal();
                goBlack(true);

                if (currentEssai == 1)
                {
                    if (lastRand == 1 || lastRand == 3 || lastRand == 4 || lastRand == 6 || lastRand == 0)
                    {
                        close.Play();
                    }
                }
                break;

            case 3:
                goNormal();
                goSway(true);

                if (currentEssai == 1)
                {
                    if (lastRand == 2 || lastRand == 5)
                    {
                        open.Play();
                    }
                }
                break;

            case 4:
                goNormal();
                goSmooth(true);

                if (currentEssai == 1)
                {
                    if (lastRand == 2 || lastRand == 5)
                    {
                        open.Play();
                    }
                }
                break;

            case 5:
                goNormal();
                goBlack(true);
                goSmooth(true);

                 if (currentEssai == 1)
                {
                    if (lastRand == 1 || lastRand == 3 || lastRand == 4 || lastRand == 6 || lastRand == 0)
                    {
                        close.Play();
                    }
                }
                break;

            case 6:
                goNormal();
                goSway(true);
                goSmooth(true);
                  if (currentEssai == 1)
                {
                    if (lastRand == 2 || lastRand == 5)
                    {
                        open.Play();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Ends the running trial early. The next FixedUpdate sees the timer at 0 and takes the normal
    /// end-of-trial path, popups included.
    /// </summary>
    public void buttonStopSequence()
    {
        timerSequence = 0;
    }

    /// <summary>
    /// Aborts the test and returns to setup. After Initialize, currentSequence is 1, so
    /// SetEnvironnement restores sequence 1's normal scene.
    /// </summary>
    public void buttonStopTest()
    {
        testOn = false;
        Initialize();
        SetEnvironnement(currentSequence);
        essai.interactable = true;
        casque.interactable = true;
        PanelParametre.SetActive(true);
    }

    /// <summary>
    /// Shows the end button instead of the next button for sequence 6 in ordered mode, or for any
    /// rerun.
    /// </summary>
    public void changeTextFin()
    {
        if((currentSequence == 6 && !rand) || recommencer)
        {
            nextSeq.gameObject.SetActive(false);
            endSeq.gameObject.SetActive(true);
        } else
        {
            nextSeq.gameObject.SetActive(true);
            endSeq.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the wait popup. StopTest and SpecialDisplay hide it.
    /// </summary>
    public void displayWait()
    {
        popUp_wait.SetActive(true);
    }



    /// <summary>
    /// Lets a button or key handler start checkSuivant. time is the number of real-time seconds to
    /// wait before advancing.
    /// </summary>
    public void delay (float time)
    {
        StartCoroutine(checkSuivant(time));
    }
}
