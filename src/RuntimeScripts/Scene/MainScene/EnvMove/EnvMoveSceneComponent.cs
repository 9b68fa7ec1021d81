/*
 * Lets the user place, rotate and scale the transform of the "Env" entity with press-and-hold
 * buttons, and saves that pose to a JSON file for each operation mode. SetEnvMoveData loads the
 * pose from the file for the current mode, or falls back to built-in defaults, and EndComponent
 * writes it back through SaveEnvMoveData. Each press changes one field of envMoveData by
 * envMoveData.factor right away. A delayed task then raises a per-button flag, and the recurring
 * Move task keeps applying the step while that flag is set. After every change, ChangeEnvPos
 * copies envMoveData onto the transform and UpdateUI mirrors it into the text fields. Every stored
 * value is a whole number scaled by 10000.
 */
using System;
using System.IO;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using VallezaFramework;
using LitJson;
using Microsoft.MixedReality.Toolkit.UI;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XNode;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Microsoft.MixedReality.Toolkit;

public class EnvMoveSceneComponent : SceneComponent
{
    /// <summary>
    /// The live pose that every handler edits, that is saved, and that GetEnvMoveData returns.
    /// Position, rotation and scale are stored multiplied by 10000 and divided by 10000f when read,
    /// so posx = 4700 means 0.47 and roty = 1800000 means 180 degrees. factor is the step in the
    /// same units.
    /// </summary>
    public EnvMoveData envMoveData = new EnvMoveData();
    private EnvMoveData offlineEnvMoveData = new EnvMoveData();
    private EnvMoveData inKindEnvMoveData = new EnvMoveData();


    
    /// <summary>
    /// Transform of the "Env" entity, set in InitView. ChangeEnvPos writes to it, so InitView must
    /// run before any load or button handler.
    /// </summary>
    private Transform env;

    private Vector3 scaneQrCodePos;
    private Vector3 scaneQrCodeRot;
    
    
    #region EnvMove
    
    #region View
    
    /// <summary>
    /// Resolves every UI and scene reference by entity name. A button name is looked up twice, once
    /// for its Interactable and once for its PressableButtonHoloLens2, because MRTKButtonListener
    /// takes both. StartComponent calls this before AddListener, which relies on all of these
    /// fields being set.
    /// </summary>
    [AddListenerEvent]
    private void InitView()
    {
        
        moveXValue = GetEntity<TextMeshProUGUI>("MoveXValue");
        moveYValue = GetEntity<TextMeshProUGUI>("MoveYValue");
        moveZValue = GetEntity<TextMeshProUGUI>("MoveZValue");
                                       
        moveXValueAddInteractable = GetEntity<Interactable>("MoveXValueAdd");
        moveXValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveXValueAdd");
        moveYValueAddInteractable = GetEntity<Interactable>("MoveYValueAdd");
        moveYValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveYValueAdd");
        moveZValueAddInteractable = GetEntity<Interactable>("MoveZValueAdd");
        moveZValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveZValueAdd");
        
        
        moveXValueSubInteractable = GetEntity<Interactable>("MoveXValueSub");
        moveXValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveXValueSub");
        moveYValueSubInteractable = GetEntity<Interactable>("MoveYValueSub");
        moveYValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveYValueSub");
        moveZValueSubInteractable = GetEntity<Interactable>("MoveZValueSub");
        moveZValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("MoveZValueSub");
        rotXValue = GetEntity<TextMeshProUGUI>("RotXValue");
        rotYValue = GetEntity<TextMeshProUGUI>("RotYValue");
        rotZValue = GetEntity<TextMeshProUGUI>("RotZValue");
                                       
        rotXValueAddInteractable = GetEntity<Interactable>("RotXValueAdd");
        rotXValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotXValueAdd");
        rotYValueAddInteractable = GetEntity<Interactable>("RotYValueAdd");
        rotYValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotYValueAdd");
        rotZValueAddInteractable = GetEntity<Interactable>("RotZValueAdd");
        rotZValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotZValueAdd");
        
        
        rotXValueSubInteractable = GetEntity<Interactable>("RotXValueSub");
        rotXValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotXValueSub");
        rotYValueSubInteractable = GetEntity<Interactable>("RotYValueSub");
        rotYValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotYValueSub");
        rotZValueSubInteractable = GetEntity<Interactable>("RotZValueSub");
        rotZValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("RotZValueSub");
        
        scaleXValue = GetEntity<TextMeshProUGUI>("ScaleXValue");
        scaleYValue = GetEntity<TextMeshProUGUI>("ScaleYValue");
        scaleZValue = GetEntity<TextMeshProUGUI>("ScaleZValue");
                                       
        scaleXValueAddInteractable = GetEntity<Interactable>("ScaleXValueAdd");
        scaleXValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleXValueAdd");
        scaleYValueAddInteractable = GetEntity<Interactable>("ScaleYValueAdd");
        scaleYValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleYValueAdd");
        scaleZValueAddInteractable = GetEntity<Interactable>("ScaleZValueAdd");
        scaleZValueAddPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleZValueAdd");
        
        scaleXValueSubInteractable = GetEntity<Interactable>("ScaleXValueSub");
        scaleXValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleXValueSub");
        scaleYValueSubInteractable = GetEntity<Interactable>("ScaleYValueSub");
        scaleYValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleYValueSub");
        scaleZValueSubInteractable = GetEntity<Interactable>("ScaleZValueSub");
        scaleZValueSubPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("ScaleZValueSub");
        
        // The name is resolved as an EntityItem and only its transform is kept. Move also uses the
        // name "Env" with GetEntityState to decide whether to apply held steps.
        env = GetEntity<EntityItem>("Env").transform;

        // The Hide and SetPos buttons get the same two-component lookup, plus a TextMeshPro whose
        // label their release handlers rewrite.
        HideInteractable = GetEntity<Interactable>("Hide");
        HidePressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("Hide");
        HideText = GetEntity<TextMeshPro>("HideText");
       
        SetPosInteractable = GetEntity<Interactable>("SetPos");
        SetPosPressableButtonHoloLens2 = GetEntity<PressableButtonHoloLens2>("SetPos");
        SetPosText = GetEntity<TextMeshPro>("SetPosText");
    }
    
    #region EnvMoveData
    
    /// <summary>
    /// Fills envMoveData for the current operation mode. Offline and InKind each read their own
    /// JSON file if it exists, or build defaults otherwise, then refresh the UI and the transform.
    /// None leaves the current data untouched. Any other enum value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    [AddListenerEvent]
    private void SetEnvMoveData()
    {
        switch (ListenerFrameComponent.Instance.modelSelect.GetOperationModel())
        {
            case OperationModel.Offline:

                // The existence check joins the storage path and file name with "/", while the
                // load passes them to FileOperationComponent as separate arguments.
                if (File.Exists(RuntimeGlobal.GetDeviceStoragePath() + "/OfflineEnvMoveData.json"))
                {
                    envMoveData = JsonMapper.ToObject<EnvMoveData>(
                        FileOperationComponent.GetTextToLoad(RuntimeGlobal.GetDeviceStoragePath(),
                            "OfflineEnvMoveData.json"));
                }
                else
                {
                    // Offline defaults give a world position of (0.47, -0.87, 1.63), a 180 degree
                    // yaw and a scale of 1 on every axis. rotx and rotz are not set here, so they
                    // keep the EnvMoveData default.
                    envMoveData = new EnvMoveData
                    {
                        posx = 4700, posy = -8700, posz = 16300,
                        roty = 180*10000,
                        scalex = 10000, scaley = 10000, scalez = 10000
                    };
                }
                // By this point envMoveData has been replaced with a new object, so the text
                // fields and transform must be refreshed from it. Nothing else pushes the loaded
                // values to the scene.
                UpdateUI();
                ChangeEnvPos();
                break;
            case OperationModel.InKind:
                if (File.Exists(RuntimeGlobal.GetDeviceStoragePath() + "/InKindEnvMoveData.json"))
                {
                    envMoveData = JsonMapper.ToObject<EnvMoveData>(
                        FileOperationComponent.GetTextToLoad(RuntimeGlobal.GetDeviceStoragePath(),
                            "InKindEnvMoveData.json"));
                }
                else
                {
                    // InKind defaults give a local position of (3.46, 1.54, 2.11) and a yaw of 0.
                    // ChangeEnvPos adds the "QRCode" entity's yaw to that, so the final heading
                    // follows the code's orientation.
                    envMoveData = new EnvMoveData
                    {
                        posx = 34600, posy = 15400, posz = 21100,
                        roty =0,
                        rotz = 0,
                        scalex = 10000, scaley = 10000, scalez = 10000
                    };
                }
                UpdateUI();
                ChangeEnvPos();
                
                break;
            // In None mode nothing is loaded or applied, but the InitText call below still runs.
            case OperationModel.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        // Runs after loading, so factor is always reset to 100 and the toggle labels are reset to
        // their defaults. Any factor read from the JSON file is overwritten.
        InitText();
      
       
    }


    /// <summary>
    /// Writes the whole envMoveData, including its current factor, to the file that matches the
    /// current mode. It mirrors SetEnvMoveData: None writes nothing and an unknown mode throws.
    /// </summary>
    [AddListenerEvent]
    private void SaveEnvMoveData()
    {
      
        switch (ListenerFrameComponent.Instance.modelSelect.GetOperationModel())
        {
            case OperationModel.Offline:
               
                // The file name matches the one SetEnvMoveData reads for Offline, so the saved
                // pose is restored the next time Offline data is loaded.
                FileOperationComponent.SaveTextToLoad(RuntimeGlobal.GetDeviceStoragePath(),
                    "OfflineEnvMoveData.json", JsonMapper.ToJson(envMoveData));
                break;
            case OperationModel.InKind:
               
                FileOperationComponent.SaveTextToLoad(RuntimeGlobal.GetDeviceStoragePath(),
                    "InKindEnvMoveData.json", JsonMapper.ToJson(envMoveData));
                break;
            case OperationModel.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
       
    }

    #endregion
    
    /// <summary>
    /// The order matters. InitView must set the references before AddListener subscribes handlers
    /// to them. The EnvMove entity is then hidden and its scale set back to one.
    /// </summary>
    public override void StartComponent()
    {
        InitView();
        AddListener();
        // Only the "EnvMove" entity is hidden here. The pose is not loaded at start;
        // SetEnvMoveData does that when invoked separately.
        DisplayEntity(false, "EnvMove");
        GetEntity<Transform>("EnvMove").localScale=Vector3.one;
    }
    
    /// <summary>
    /// Release-only button that toggles whether the device models are visible.
    /// </summary>
    public Interactable HideInteractable;

    public PressableButtonHoloLens2 HidePressableButtonHoloLens2;
    
    public TextMeshPro HideText;

    /// <summary>
    /// True while the device models are hidden. InitText resets it to false without changing entity
    /// visibility.
    /// </summary>
    public bool isHide = false;

    /// <summary>
    /// Plays the release sound, flips isHide, and shows or hides the entities for the current mode,
    /// then updates the label to match.
    /// </summary>
    private void HideReleased()
    {
      
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();

        isHide = !isHide;
        
        // Offline toggles the "dexcj" and "modelParent" entities together. Every other mode, None
        // included, toggles "erq_sb24".
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel()==OperationModel.Offline)
        {
            DisplayEntity(!isHide, "dexcj","modelParent");
        }
        else
        {
            DisplayEntity(!isHide, "erq_sb24");
        }

        // The label shows the action the next press will perform: one text while hidden, the other
        // while visible.
        HideText.text = isHide ? "显示设备" : "隐藏设备";
    }
    
    
    public Interactable SetPosInteractable;

    public PressableButtonHoloLens2 SetPosPressableButtonHoloLens2;
    
    public TextMeshPro SetPosText;
    
    /// <summary>
    /// Selects the step size. False means factor 100 and true means factor 1000, that is 0.01 or
    /// 0.1 per step after the divide by 10000.
    /// </summary>
    public bool SetPos = false;

    /// <summary>
    /// Plays the release sound, flips SetPos and sets envMoveData.factor from it. The new step
    /// applies to later presses and to every held repeat in Move, because all of them read factor
    /// at the moment they run.
    /// </summary>
    private void SetPosReleased()
    {
      
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
       
        SetPos = !SetPos;

        // Example: with posx at 4700, one X-add press adds 1000 when true (0.47 to 0.57) or 100
        // when false (0.47 to 0.48).
        if (SetPos)
        {
            envMoveData.factor = 1000;
        }
        else
        {
            envMoveData.factor = 100;
        }
      

        SetPosText.text = SetPos ? "设备微调" : "设备粗调";
    }
    
    /// <summary>
    /// Puts both toggles into their start state, with factor 100, SetPos false and isHide false,
    /// and writes the matching labels. It only changes state and text; it does not show or hide any
    /// entity.
    /// </summary>
    private void InitText()
    {
        envMoveData.factor = 100;
        
        SetPos = false;

        SetPosText.text =  "设备粗调";
        
        isHide = false;

        HideText.text =   "隐藏设备";
    }
    
    #region MoveButtonListener
    
    /// <summary>
    /// Subscribes all 18 axis buttons (move, rotate and scale, each with X/Y/Z and add/subtract),
    /// starts the recurring Move task, and wires the Hide and SetPos buttons. Calling it twice
    /// without RemoveListener in between would subscribe the same handlers again.
    /// </summary>
    [AddListenerEvent]
    private  void AddListener()
    {

        #region Move

        // Each axis button gets a pressed handler that applies one step and a released handler
        // that stops repetition. The two leading null arguments leave the listener's other
        // callbacks unused.
        MRTKButtonListener.AddListener(moveXValueAddInteractable, moveXValueAddPressableButtonHoloLens2,
         null, null, MoveXAddPressed, MoveXAddReleased);

        MRTKButtonListener.AddListener(moveYValueAddInteractable, moveYValueAddPressableButtonHoloLens2,
         null, null, MoveYAddPressed, MoveYAddReleased);

        MRTKButtonListener.AddListener(moveZValueAddInteractable, moveZValueAddPressableButtonHoloLens2,
         null, null, MoveZAddPressed, MoveZAddReleased);

        MRTKButtonListener.AddListener(moveXValueSubInteractable, moveXValueSubPressableButtonHoloLens2,
         null, null, MoveXSubPressed, MoveXSubReleased);

        MRTKButtonListener.AddListener(moveYValueSubInteractable, moveYValueSubPressableButtonHoloLens2,
         null, null, MoveYSubPressed, MoveYSubReleased);

        MRTKButtonListener.AddListener(moveZValueSubInteractable, moveZValueSubPressableButtonHoloLens2,
         null, null, MoveZSubPressed, MoveZSubReleased);

        #endregion

        #region Rot

        MRTKButtonListener.AddListener(rotXValueAddInteractable, rotXValueAddPressableButtonHoloLens2,
         null, null, RotXAddPressed, RotXAddReleased);

        MRTKButtonListener.AddListener(rotYValueAddInteractable, rotYValueAddPressableButtonHoloLens2,
          null, null, RotYAddPressed, RotYAddReleased);

        MRTKButtonListener.AddListener(rotZValueAddInteractable, rotZValueAddPressableButtonHoloLens2,
         null, null, RotZAddPressed, RotZAddReleased);
        
        MRTKButtonListener.AddListener(rotXValueSubInteractable, rotXValueSubPressableButtonHoloLens2,
         null, null, RotXSubPressed, RotXSubReleased);

        MRTKButtonListener.AddListener(rotYValueSubInteractable, rotYValueSubPressableButtonHoloLens2,
         null, null, RotYSubPressed, RotYSubReleased);

        MRTKButtonListener.AddListener(rotZValueSubInteractable, rotZValueSubPressableButtonHoloLens2,
         null, null, RotZSubPressed, RotZSubReleased);

        #endregion

        #region Scale

        MRTKButtonListener.AddListener(scaleXValueAddInteractable, scaleXValueAddPressableButtonHoloLens2,
         null, null, ScaleXAddPressed, ScaleXAddReleased);

        MRTKButtonListener.AddListener(scaleYValueAddInteractable, scaleYValueAddPressableButtonHoloLens2,
          null, null, ScaleYAddPressed, ScaleYAddReleased);

        MRTKButtonListener.AddListener(scaleZValueAddInteractable, scaleZValueAddPressableButtonHoloLens2,
         null, null, ScaleZAddPressed, ScaleZAddReleased);
        
        MRTKButtonListener.AddListener(scaleXValueSubInteractable, scaleXValueSubPressableButtonHoloLens2,
         null, null, ScaleXSubPressed, ScaleXSubReleased);

        MRTKButtonListener.AddListener(scaleYValueSubInteractable, scaleYValueSubPressableButtonHoloLens2,
         null, null, ScaleYSubPressed, ScaleYSubReleased);

        MRTKButtonListener.AddListener(scaleZValueSubInteractable, scaleZValueSubPressableButtonHoloLens2,
         null, null, ScaleZSubPressed, ScaleZSubReleased);

        #endregion

        // Registers Move as a recurring task under the key that RemoveListener later uses to
        // remove it. Move runs on its own schedule whether or not any button is held, and it does
        // nothing while every flag is false.
        UniTaskFrameComponent.Instance.AddTask("设备移动", 0.04f, 0, null,null,   Move);

        // Hide and SetPos pass null for the pressed callback, so they act only on release.
        MRTKButtonListener.AddListener(HideInteractable, HidePressableButtonHoloLens2,
            null, null, null, HideReleased);

        MRTKButtonListener.AddListener(SetPosInteractable, SetPosPressableButtonHoloLens2,
            null, null, null, SetPosReleased);
    }
    
    /// <summary>
    /// Undoes AddListener. Each call must pass the same button pair and the same handler methods
    /// that were subscribed, so these lists must stay in step with AddListener.
    /// </summary>
    [AddListenerEvent]
    private  void RemoveListener()
    {
        
        #region Move

        // The handler arguments must match those in AddListener exactly, otherwise the
        // subscription from AddListener stays in place.
        MRTKButtonListener.RemoveListener(moveXValueAddInteractable, moveXValueAddPressableButtonHoloLens2,
         null, null, MoveXAddPressed, MoveXAddReleased);

        MRTKButtonListener.RemoveListener(moveYValueAddInteractable, moveYValueAddPressableButtonHoloLens2,
         null, null, MoveYAddPressed, MoveYAddReleased);

        MRTKButtonListener.RemoveListener(moveZValueAddInteractable, moveZValueAddPressableButtonHoloLens2,
         null, null, MoveZAddPressed, MoveZAddReleased);

        MRTKButtonListener.RemoveListener(moveXValueSubInteractable, moveXValueSubPressableButtonHoloLens2,
         null, null, MoveXSubPressed, MoveXSubReleased);

        MRTKButtonListener.RemoveListener(moveYValueSubInteractable, moveYValueSubPressableButtonHoloLens2,
         null, null, MoveYSubPressed, MoveYSubReleased);

        MRTKButtonListener.RemoveListener(moveZValueSubInteractable, moveZValueSubPressableButtonHoloLens2,
         null, null, MoveZSubPressed, MoveZSubReleased);

        #endregion

        #region Rot

        MRTKButtonListener.RemoveListener(rotXValueAddInteractable, rotXValueAddPressableButtonHoloLens2,
         null, null, RotXAddPressed, RotXAddReleased);

        MRTKButtonListener.RemoveListener(rotYValueAddInteractable, rotYValueAddPressableButtonHoloLens2,
          null, null, RotYAddPressed, RotYAddReleased);

        MRTKButtonListener.RemoveListener(rotZValueAddInteractable, rotZValueAddPressableButtonHoloLens2,
         null, null, RotZAddPressed, RotZAddReleased);
        
        MRTKButtonListener.RemoveListener(rotXValueSubInteractable, rotXValueSubPressableButtonHoloLens2,
         null, null, RotXSubPressed, RotXSubReleased);

        MRTKButtonListener.RemoveListener(rotYValueSubInteractable, rotYValueSubPressableButtonHoloLens2,
         null, null, RotYSubPressed, RotYSubReleased);

        MRTKButtonListener.RemoveListener(rotZValueSubInteractable, rotZValueSubPressableButtonHoloLens2,
         null, null, RotZSubPressed, RotZSubReleased);

        #endregion

        #region Scale

        MRTKButtonListener.RemoveListener(scaleXValueAddInteractable, scaleXValueAddPressableButtonHoloLens2,
         null, null, ScaleXAddPressed, ScaleXAddReleased);

        MRTKButtonListener.RemoveListener(scaleYValueAddInteractable, scaleYValueAddPressableButtonHoloLens2,
          null, null, ScaleYAddPressed, ScaleYAddReleased);

        MRTKButtonListener.RemoveListener(scaleZValueAddInteractable, scaleZValueAddPressableButtonHoloLens2,
         null, null, ScaleZAddPressed, ScaleZAddReleased);
        
        MRTKButtonListener.RemoveListener(scaleXValueSubInteractable, scaleXValueSubPressableButtonHoloLens2,
         null, null, ScaleXSubPressed, ScaleXSubReleased);

        MRTKButtonListener.RemoveListener(scaleYValueSubInteractable, scaleYValueSubPressableButtonHoloLens2,
         null, null, ScaleYSubPressed, ScaleYSubReleased);

        MRTKButtonListener.RemoveListener(scaleZValueSubInteractable, scaleZValueSubPressableButtonHoloLens2,
         null, null, ScaleZSubPressed, ScaleZSubReleased);

        #endregion
        
        
        // Stops the recurring Move task by its key. Any "MoveXAdd"-style delay task still pending
        // is not removed here; only the release handlers remove those.
        UniTaskFrameComponent.Instance.RemoveTask("设备移动");

        
        MRTKButtonListener.RemoveListener(HideInteractable, HidePressableButtonHoloLens2,
            null, null, null, HideReleased);

        MRTKButtonListener.RemoveListener(SetPosInteractable, SetPosPressableButtonHoloLens2,
            null, null, null, SetPosReleased);
    }
    #endregion
    
    #region 改变位置
            /// <summary>
            /// Text fields showing the current position, filled by UpdateUI after the divide by
            /// 10000.
            /// </summary>
            private TextMeshProUGUI moveXValue;
    private TextMeshProUGUI moveYValue;
    private TextMeshProUGUI moveZValue;

    /// <summary>
    /// The declarations are interleaved with the scale handlers, but AddListener wires these
    /// move-button fields to the MoveX/Y/Z handlers, not to the handler that follows each one.
    /// </summary>
    public Interactable moveXValueAddInteractable;
    public PressableButtonHoloLens2 moveXValueAddPressableButtonHoloLens2;

    /// <summary>
    /// Applies one scale step on X right away, pushes it to the transform and UI, then registers a
    /// task that sets scaleXAddPressed. While that flag is true, Move adds factor to scalex on
    /// every run, so holding the button keeps scaling.
    /// </summary>
    private void ScaleXAddPressed()
    {
        envMoveData.scalex += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        // The task key "ScaleXAdd" must match the one in ScaleXAddReleased. If the button is
        // released before the task fires, RemoveTask drops it and the flag never turns on, so a
        // short tap produces exactly one step.
        UniTaskFrameComponent.Instance.AddTask("ScaleXAdd", 0.5f, 0, null, null, () => { scaleXAddPressed = true; });
    }

    /// <summary>
    /// Removes the pending delay task and clears the flag, so Move stops applying X scale steps
    /// from its next run.
    /// </summary>
    private void ScaleXAddReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("ScaleXAdd");
        scaleXAddPressed = false;
    }

    public Interactable moveYValueAddInteractable;
    public PressableButtonHoloLens2 moveYValueAddPressableButtonHoloLens2;

    private void ScaleYAddPressed()
    {
        envMoveData.scaley += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleYAdd", 0.5f, 0, null, null, () => { scaleYAddPressed = true; });
    }

    private void ScaleYAddReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("ScaleYAdd");
        scaleYAddPressed = false;
    }

    public Interactable moveZValueAddInteractable;
    public PressableButtonHoloLens2 moveZValueAddPressableButtonHoloLens2;

    private void ScaleZAddPressed()
    {
        envMoveData.scalez += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleZAdd", 0.5f, 0, null, null, () => { scaleZAddPressed = true; });
    }

    private void ScaleZAddReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("ScaleZAdd");
        scaleZAddPressed = false;
    }

    public Interactable moveXValueSubInteractable;
    public PressableButtonHoloLens2 moveXValueSubPressableButtonHoloLens2;

    /// <summary>
    /// Subtracting has no lower bound. From a scale of 10000 (1.0), 100 steps of 100 reach 0, and
    /// holding longer gives a negative, mirrored scale.
    /// </summary>
    private void ScaleXSubPressed()
    {
        envMoveData.scalex -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleXSub", 0.5f, 0, null, null, () => { scaleXSubPressed = true; });
    }

    private void ScaleXSubReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("ScaleXSub");
        scaleXSubPressed = false;
    }

    public Interactable moveYValueSubInteractable;
    public PressableButtonHoloLens2 moveYValueSubPressableButtonHoloLens2;

    private void ScaleYSubPressed()
    {
        envMoveData.scaley -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleYSub", 0.5f, 0, null, null, () => { scaleYSubPressed = true; });
    }

    private void ScaleYSubReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("ScaleYSub");
        scaleYSubPressed = false;
    }

    public Interactable moveZValueSubInteractable;
    public PressableButtonHoloLens2 moveZValueSubPressableButtonHoloLens2;

    private void ScaleZSubPressed()
    {
        envMoveData.scalez -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("ScaleZSub", 0.5f, 0, null, null, () => { scaleZSubPressed = true; });
    }

    private void ScaleZSubReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("ScaleZSub");
        scaleZSubPressed = false;
    }

    private TextMeshProUGUI rotXValue;
    private TextMeshProUGUI rotYValue;
    private TextMeshProUGUI rotZValue;

    public Interactable rotXValueAddInteractable;
    public PressableButtonHoloLens2 rotXValueAddPressableButtonHoloLens2;

    /// <summary>
    /// Same tap-then-hold pattern applied to rotx. One step of 100 adds 0.01 degree to the X Euler
    /// angle.
    /// </summary>
    private void RotXAddPressed()
    {
        envMoveData.rotx += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotXAdd", 0.5f, 0, null, null, () => { rotXAddPressed = true; });
    }

    private void RotXAddReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("RotXAdd");
        rotXAddPressed = false;
    }

    public Interactable rotYValueAddInteractable;
    public PressableButtonHoloLens2 rotYValueAddPressableButtonHoloLens2;

    /// <summary>
    /// Yaw presses change roty, to which ChangeEnvPos adds the "QRCode" yaw in InKind mode. The
    /// displayed value therefore excludes that offset.
    /// </summary>
    private void RotYAddPressed()
    {
        envMoveData.roty += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotYAdd", 0.5f, 0, null, null, () => { rotYAddPressed = true; });
    }

    private void RotYAddReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("RotYAdd");
        rotYAddPressed = false;
    }

    public Interactable rotZValueAddInteractable;
    public PressableButtonHoloLens2 rotZValueAddPressableButtonHoloLens2;

    private void RotZAddPressed()
    {
        envMoveData.rotz += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotZAdd", 0.5f, 0, null, null, () => { rotZAddPressed = true; });
    }

    private void RotZAddReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("RotZAdd");
        rotZAddPressed = false;
    }

    public Interactable rotXValueSubInteractable;
    public PressableButtonHoloLens2 rotXValueSubPressableButtonHoloLens2;

    private void RotXSubPressed()
    {
        envMoveData.rotx -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotXSub", 0.5f, 0, null, null, () => { rotXSubPressed = true; });
    }

    private void RotXSubReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("RotXSub");
        rotXSubPressed = false;
    }

    public Interactable rotYValueSubInteractable;
    public PressableButtonHoloLens2 rotYValueSubPressableButtonHoloLens2;

    private void RotYSubPressed()
    {
        envMoveData.roty -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotYSub", 0.5f, 0, null, null, () => { rotYSubPressed = true; });
    }

    private void RotYSubReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("RotYSub");
        rotYSubPressed = false;
    }

    public Interactable rotZValueSubInteractable;
    public PressableButtonHoloLens2 rotZValueSubPressableButtonHoloLens2;

    private void RotZSubPressed()
    {
        envMoveData.rotz -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("RotZSub", 0.5f, 0, null, null, () => { rotZSubPressed = true; });
    }

    private void RotZSubReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("RotZSub");
        rotZSubPressed = false;
    }

    private TextMeshProUGUI scaleXValue;
    private TextMeshProUGUI scaleYValue;
    private TextMeshProUGUI scaleZValue;

    public Interactable scaleXValueAddInteractable;
    public PressableButtonHoloLens2 scaleXValueAddPressableButtonHoloLens2;
    public Interactable scaleYValueAddInteractable;
    public PressableButtonHoloLens2 scaleYValueAddPressableButtonHoloLens2;
    public Interactable scaleZValueAddInteractable;
    public PressableButtonHoloLens2 scaleZValueAddPressableButtonHoloLens2;
    public Interactable scaleXValueSubInteractable;
    public PressableButtonHoloLens2 scaleXValueSubPressableButtonHoloLens2;
    public Interactable scaleYValueSubInteractable;
    public PressableButtonHoloLens2 scaleYValueSubPressableButtonHoloLens2;
    public Interactable scaleZValueSubInteractable;
    public PressableButtonHoloLens2 scaleZValueSubPressableButtonHoloLens2;

    /// <summary>
    /// Same tap-then-hold pattern for position. One step moves posx by factor, that is 0.01 or 0.1
    /// along X in the space chosen by ChangeEnvPos.
    /// </summary>
    private void MoveXAddPressed()
    {
        envMoveData.posx += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveXAdd", 0.5f, 0, null, null, () => { moveXAddPressed = true; });
    }

    private void MoveXAddReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("MoveXAdd");
        moveXAddPressed = false;
    }

    private void MoveYAddPressed()
    {
        envMoveData.posy += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveYAdd", 0.5f, 0, null, null, () => { moveYAddPressed = true; });
    }

    private void MoveYAddReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("MoveYAdd");
        moveYAddPressed = false;
    }

    private void MoveZAddPressed()
    {
        envMoveData.posz += envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveZAdd", 0.5f, 0, null, null, () => { moveZAddPressed = true; });
    }

    private void MoveZAddReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("MoveZAdd");
        moveZAddPressed = false;
    }


    private void MoveXSubPressed()
    {
        envMoveData.posx -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveXSub", 0.5f, 0, null, null, () => { moveXSubPressed = true; });
    }

    private void MoveXSubReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("MoveXSub");
        moveXSubPressed = false;
    }

    private void MoveYSubPressed()
    {
        envMoveData.posy -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveYSub", 0.5f, 0, null, null, () => { moveYSubPressed = true; });
    }

    private void MoveYSubReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("MoveYSub");
        moveYSubPressed = false;
    }

    private void MoveZSubPressed()
    {
        envMoveData.posz -= envMoveData.factor;
        ChangeEnvPos();
        UpdateUI();
        UniTaskFrameComponent.Instance.AddTask("MoveZSub", 0.5f, 0, null, null, () => { moveZSubPressed = true; });
    }

    private void MoveZSubReleased()
    {
        UniTaskFrameComponent.Instance.RemoveTask("MoveZSub");
        moveZSubPressed = false;
    }


    /// <summary>
    /// Hold flags, one per axis button. Only the delay tasks set them to true, and only the
    /// matching release handlers set them back to false. Move reads them on every run.
    /// </summary>
    private bool moveXAddPressed = false;
    private bool moveYAddPressed = false;
    private bool moveZAddPressed = false;
    private bool moveXSubPressed = false;
    private bool moveYSubPressed = false;
    private bool moveZSubPressed = false;

    private bool rotXAddPressed = false;
    private bool rotYAddPressed = false;
    private bool rotZAddPressed = false;
    private bool rotXSubPressed = false;
    private bool rotYSubPressed = false;
    private bool rotZSubPressed = false;

    private bool scaleXAddPressed = false;
    private bool scaleYAddPressed = false;
    private bool scaleZAddPressed = false;
    private bool scaleXSubPressed = false;
    private bool scaleYSubPressed = false;
    private bool scaleZSubPressed = false;

    /// <summary>
    /// The hold-repeat step. Every flag that is set adds or subtracts one factor on its axis, then
    /// the transform and the text are refreshed once for the whole batch.
    /// </summary>
    private void Move()
    {
        // While the "Env" entity is inactive, held buttons change nothing, and no refresh or UI
        // update happens either.
        if (!GetEntityState("Env"))
        {
            return;
        }

        // Each axis checks its add and subtract flags separately, so holding both buttons of one
        // axis adds and then subtracts factor, leaving the value unchanged on that run.
        if (moveXAddPressed)
        {
            envMoveData.posx += envMoveData.factor;
        }

        if (moveYAddPressed)
        {
            envMoveData.posy += envMoveData.factor;
        }

        if (moveZAddPressed)
        {
            envMoveData.posz += envMoveData.factor;
        }

        if (moveXSubPressed)
        {
            envMoveData.posx -= envMoveData.factor;
        }

        if (moveYSubPressed)
        {
            envMoveData.posy -= envMoveData.factor;
        }

        if (moveZSubPressed)
        {
            envMoveData.posz -= envMoveData.factor;
        }

        #region Rot

        if (rotXAddPressed)
        {
            envMoveData.rotx += envMoveData.factor;
        }

        if (rotYAddPressed)
        {
            envMoveData.roty += envMoveData.factor;
        }

        if (rotZAddPressed)
        {
            envMoveData.rotz += envMoveData.factor;
        }

        if (rotXSubPressed)
        {
            envMoveData.rotx -= envMoveData.factor;
        }

        if (rotYSubPressed)
        {
            envMoveData.roty -= envMoveData.factor;
        }

        if (rotZSubPressed)
        {
            envMoveData.rotz -= envMoveData.factor;
        }

        #endregion

        #region Scale

        // Scale flags use the same factor as position and rotation. At factor 1000, each Move run
        // changes scale by 0.1, so a held subtract from 1.0 reaches 0 after 10 runs.
        if (scaleXAddPressed)
        {
            envMoveData.scalex += envMoveData.factor;
        }

        if (scaleYAddPressed)
        {
            envMoveData.scaley += envMoveData.factor;
        }

        if (scaleZAddPressed)
        {
            envMoveData.scalez += envMoveData.factor;
        }

        if (scaleXSubPressed)
        {
            envMoveData.scalex -= envMoveData.factor;
        }

        if (scaleYSubPressed)
        {
            envMoveData.scaley -= envMoveData.factor;
        }

        if (scaleZSubPressed)
        {
            envMoveData.scalez -= envMoveData.factor;
        }

        #endregion

        // Called even when no flag is set, so the transform and UI are rewritten on every run
        // while "Env" is active.
        ChangeEnvPos();

        UpdateUI();
    }

    /// <summary>
    /// Persists the current pose when the component ends, to the file for the mode that is active
    /// at that moment.
    /// </summary>
    public override void EndComponent()
    {
        SaveEnvMoveData();
    }

    #endregion

    #region 获取当前位置

    /// <summary>
    /// Returns the live envMoveData object itself. SetEnvMoveData replaces this field, so a value
    /// obtained before a load refers to the earlier data.
    /// </summary>
    [AddListenerEvent]
    private EnvMoveData GetEnvMoveData()
    {
        return envMoveData;
    }

    #endregion

    #region 改变位置

    /// <summary>
    /// Converts envMoveData into the Env transform. The units are divided by 10000, so posx 34600
    /// becomes 3.46. Position and yaw are interpreted differently in InKind than in every other
    /// mode.
    /// </summary>
    private void ChangeEnvPos()
    {
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() ==OperationModel.InKind )
        {
            // InKind places Env relative to its parent through localPosition.
            env.localPosition = new Vector3(envMoveData.posx / 10000f, envMoveData.posy / 10000f,
                envMoveData.posz / 10000f);
            // The rotation is set in world Euler angles, with the "QRCode" entity's current world
            // yaw added to roty. Example: roty 0 with the code turned 90 degrees gives a yaw of
            // 90. The entity is read on every call, so moving the code changes the result at the
            // next refresh.
            env.eulerAngles = new Vector3(envMoveData.rotx / 10000f, envMoveData.roty / 10000f +GetEntity<Transform>("QRCode").eulerAngles.y, envMoveData.rotz / 10000f);
            
        }
        else
        {
            // Other modes set the world position directly, with no offset from any other entity.
            env.position = new Vector3(envMoveData.posx / 10000f, envMoveData.posy / 10000f,
                envMoveData.posz / 10000f);
            env.eulerAngles = new Vector3(envMoveData.rotx / 10000f, envMoveData.roty / 10000f, envMoveData.rotz / 10000f);
        }
       
        // Scale is always local and is applied the same way in every mode. For example, 10000 on
        // each axis gives Vector3.one.
        env.localScale = new Vector3(envMoveData.scalex / 10000f, envMoveData.scaley / 10000f,
            envMoveData.scalez / 10000f);
    }

    #endregion
    
    #region UpdateUI

    /// <summary>
    /// Writes each stored value, divided by 10000, into its text field, so the panel shows the same
    /// numbers ChangeEnvPos applies. It reads envMoveData only and leaves the transform alone,
    /// which is why the displayed yaw omits the "QRCode" offset.
    /// </summary>
    private void UpdateUI()
    {
        moveXValue.text = (envMoveData.posx / 10000f).ToString();
        moveYValue.text = (envMoveData.posy / 10000f).ToString();
        moveZValue.text = (envMoveData.posz / 10000f).ToString();
        rotXValue.text = (envMoveData.rotx / 10000f).ToString();
        rotYValue.text = (envMoveData.roty / 10000f).ToString();
        rotZValue.text = (envMoveData.rotz / 10000f).ToString();
        scaleXValue.text = (envMoveData.scalex / 10000f).ToString();
        scaleYValue.text = (envMoveData.scaley / 10000f).ToString();
        scaleZValue.text = (envMoveData.scalez / 10000f).ToString();
    }

    #endregion

    #endregion


   
    
    #endregion
}
