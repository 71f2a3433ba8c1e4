/*
 * Modal screen where the player types a redeem code and sends it for validation. CreateScene
 * builds a transparent panel with a title, a text entry, a hidden ruby loading animation and
 * OK/back buttons. Start fades in the dark backdrop and the panel. Tapping OK fades the buttons
 * out and the rubies in, waits until ProcessCode's Task completes, then reverses those fades.
 * ProcessCode checks the length, calls AppPurchaseService.ValidateCode, and either passes a
 * successful response to AppPurchaseService.Unlock or pushes a message box naming the failure.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.GamePlay;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.MainMenu.Online.Entities;
using DBM.Services.AppPurchase;
using DBMGameModel;
using DBMGameModel.ActivationResponses;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using TaskFactory = WaveEngine.Extensions.ITasks.TaskFactory;

namespace DBM.Scenes.MainMenu
{
    public class UnlockCodeScene : ModalScene
    {
        private FadeBehavior bgFade;
        private FadeBehavior backFade;
        private Entity rupisEntity;
        private ButtonBaseEntity backButton;
        private ButtonBaseEntity okButton;

        protected override void CreateScene()
        {
            base.CreateScene();
            this.ClearFlags = ClearFlags.Depth;
            this.RenderManager.RegisterLayer(new GUILayer(this.RenderManager));
            this.bgFade = new FadeBehavior(TimeSpan.FromSeconds(0.5));
            this.blackPanel.AddComponent(this.bgFade);
            // The dimming panel starts fully transparent so that bgFade in Start can fade it in.
            this.blackPanel.FindComponent<Transform2D>(true).Opacity = 0;

            this.backFade = new FadeBehavior(TimeSpan.FromSeconds(0.5));
            // Panel spanning 1441x1080 from the origin, starting transparent. Its collider and
            // TouchGestures let a press anywhere on it take focus away from the text entry.
            Entity backgroundEntity = new Entity()
                .AddComponent(
                    new Transform2D()
                    {
                        Rectangle = new RectangleF(0, 0, 1024 + 417, 1080),
                        Opacity=0,
                    })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(backFade);

            // The back button is added to the scene directly rather than under the panel, so
            // backFade does not fade it. Its tap closes the scene.
            backButton = ControlsFactory.CreateEmptyBackButton(80, 70, -0.1f);
            backButton.ButtonTap += Ok_TouchReleased;
            this.EntityManager.Add(backButton);


            TextDrawableBlock titleTB = ControlsFactory.CreateArcadepixTB(210, 400, CustomColors.White, null, 1.3f, -0.1f, false);
            titleTB.Text = "INSERT REDEEM CODE";

            backgroundEntity.AddChild(titleTB.Entity);


            TextEntryEntity codeEntity = new TextEntryEntity(string.Empty, "REDEEM CODE", new Vector2(210, 445), CustomColors.GoldColor);
            backgroundEntity.AddChild(codeEntity.Entity);

            backgroundEntity.FindComponent<TouchGestures>(true).TouchPressed += (o, e) =>
            {
                codeEntity.IsFocus = false;
            };

            // Each time the entry loses focus, its text is replaced with the NormalizeCode form.
            codeEntity.TextBoxBehavior.LostFocus += (s, e) =>
            {
                string value = codeEntity.Text;
                
                codeEntity.Text = NormalizeCode(value);
              
            };

            // Ruby Animation
            this.rupisEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    Position = new Vector2(1080f, 500f),
                    LocalDrawOrder = -1,
                    Opacity = 0,
                })
                .AddComponent(new RupisLoadingBehavior(3, TimeSpan.FromSeconds(0.5)))
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3)));
            this.EntityManager.Add(this.rupisEntity);

            okButton = ControlsFactory.CreateOkButton(200, 120, false);
            okButton.ButtonTap += (s, e) =>
                {
                    codeEntity.IsFocus = false;
                    string code = codeEntity.Text;

                    // The loading chain fades in the rubies, starts ProcessCode, and polls
                    // processCodeTask.IsCompleted. It holds the hide task until validation and any
                    // message box push have finished, then brings the buttons back.
                    Task processCodeTask = null;
                    CreateShowLoadingTask()
                        .ContinueWith(async () =>
                            {
                                processCodeTask = ProcessCode(code);
                                await processCodeTask;
                            })
                        .AndWaitConditionActively(() => processCodeTask.IsCompleted)
                        .ContinueWith(CreateHideLoadingTask())
                        .Run();
                };

            backgroundEntity.AddChild(okButton.Entity);

            this.EntityManager.Add(backgroundEntity);
        }

        private async Task ProcessCode(string code)
        {
            // first check the code is OK
            if (code.Length != SerialHelper.KeyTotalLenght)
            {
                this.ShowUnlockScene("INVALID FORMAT CODE");
            }
            else
            {
                // ValidateCode yields a response and a flag. When the flag is true the response is
                // not examined and SERVER ERROR is shown.
                Tuple<DBMActivationResponse, bool> req = await WaveServices.GetService<AppPurchaseService>().ValidateCode(code);

                DBMActivationResponse response = req.Item1;

                if(req.Item2)
                {
                    this.ShowUnlockScene("SERVER ERROR");
                }
                else if (response is DBMActivationErrorResponse)
                {
                    DBMActivationErrorResponse er = response as DBMActivationErrorResponse;
                    if (er.CodeNotFound)
                    {
                        this.ShowUnlockScene("INVALID CODE");
                    }
                    else if (er.CodeAlreadyUsed)
                    {
                        this.ShowUnlockScene("CODE ALREADY USED");
                    }
                    else if (er.InvalidPlatform)
                    {
                        this.ShowUnlockScene("INVALID PLATFORM");
                    }
                    else if (er.UnknownError)
                    {
                        this.ShowUnlockScene("UNKNOWN ERROR");
                    }
                }
                else if (response is DBMActivationCodeResponse)
                {
                    DBMActivationCodeResponse ac = response as DBMActivationCodeResponse;
                    this.GoToUnlock(ac);
                }
                else
                {
                    this.ShowUnlockScene("UNKNOWN ERROR");
                }
            }
        }

        private ITask CreateShowLoadingTask()
        {
            // The three fades run together, and WaitAll holds the chain until all have finished.
            // CreateHideLoadingTask mirrors this with each fade reversed.
            return TaskFactory.CreateParallelTasks(this, this.okButton.FadeOutTask(),this.backButton.FadeOutTask(), this.rupisEntity.FindComponent<FadeBehavior>(true).CreateFadeInTask())
                .WaitAll();
        }

        private ITask CreateHideLoadingTask()
        {
            return TaskFactory.CreateParallelTasks(this, this.okButton.FadeInTask(), this.backButton.FadeInTask(), this.rupisEntity.FindComponent<FadeBehavior>(true).CreateFadeOutTask())
                .WaitAll();
        }

        private void GoToUnlock(DBMActivationCodeResponse activationMessage)
        {
            WaveEngine.Framework.Services.WaveServices.GetService<AppPurchaseService>().Unlock(activationMessage);
        }

        /// <summary>
        /// Example: "ab-12 cd" becomes "AB12CD" once non-alphanumerics are stripped and letters
        /// upper-cased. SerialHelper.CreateBlocks then groups it, and the result is cut to
        /// KeyTotalLenght characters. ProcessCode's length check therefore passes only when the
        /// grouped code reaches exactly that length.
        /// </summary>
        private string NormalizeCode(string code)
        {
            code = Regex.Replace(code, "[^A-Za-z0-9]", "");
            code = code.ToUpperInvariant();
            code = SerialHelper.CreateBlocks(code);
            code = code.Substring(0, Math.Min(SerialHelper.KeyTotalLenght, code.Length));
            return code;
        }

        private void Ok_TouchReleased(object sender, EventArgs e)
        {
            this.CloseScene();
        }

        protected override void Start()
        {
            base.Start();

            // Chains the backdrop fade and the panel fade, each lasting half a second.
            TaskFactory.ContinueWith(
                this.bgFade.CreateFadeInTask(),
                this.backFade.CreateFadeInTask())
                .Run();

        }

        private void ShowUnlockScene(string name)
        {
            var sc = WaveServices.ScreenContextManager;
            // The message box context holds the first DBMBaseScene found in the current context
            // plus a MessageBoxScene whose OK pops that context. The Guid gives each pushed
            // context a distinct name.
            DBMBaseScene scene = sc.CurrentContext.FindScene<DBMBaseScene>();

            ScreenContext sccc = new ScreenContext("MessageBox_" + Guid.NewGuid(), new Scene[]
                    {
                        scene,
                        new MessageBoxScene(name,() => WaveServices.ScreenContextManager.Pop()),
                    });
            sc.Push(sccc);
        }
    }
}
