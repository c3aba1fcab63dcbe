using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Menus
{
	/// <summary>
	/// Training: the footer's TRAINING button opens the training root (the user, her items, the girls, their trainings),
	/// which hands over to the girls' select; the chosen girl's training, confirmed in its popup, with the best supporter
	/// from the supporter select, is executed by the result screen (training/execute).
	/// </summary>
	public class TrainingTests : MenuTest
	{
		/// <summary>The girl who holds all the crystals she can (3 of 3), or 0.</summary>
		long m_fullGirl;

		/// <summary>The level of the girls' training 1.</summary>
		long m_level = 1;

		const int TRAINING = 19;
		const int COSTUME = 11;

		public TrainingTests()
		{
			// The master DB's training 1: no cost, no skill, gains and exp per level, no skill chance, the show of event 0.
			m_db.Pack(TRAINING).Int(1, 0, 0).Ints(18, 1).Int(0);
			ServeCharacters(1, 2);
			// Each girl: no crystals of 3 (but the full girl), training 1 (level 1 or m_level, costume 0 version 1), no history.
			m_server.On("training/getTraining", r => new object[] { Array.ConvertAll(new[] { 1L, 2L }, id => (object)new object[]
			{
				id, id == m_fullGirl ? 3L : 0L, 3L, new object[] { new object[] { 1L, m_level, 0L, 0L, 1L } }, new object[0],
			}) });
			// Normal success, 90 TP left, gains 1 to 4, no skill, 10 exp to 110 at level 20, no crystal.
			m_server.On("training/execute", r => new object[] { 1L, 90L, 1L, 2L, 3L, 4L, 0L, 0L, 10L, 110L, 20L, new object[0] });
		}

		/// <summary>Logs in and opens the girls' select as the footer's TRAINING button does.</summary>
		TrainigCharacterSelect OpenTraining()
		{
			Login();
			DyScene.Instance.CommonMenu.OnClick_PlayableButton((int)CommonMenu.ePlayableButton.TRAINING);
			return WaitScreen<TrainigCharacterSelect>(UIAssetManager.Type.TrainingCharacterSelect);
		}

		/// <summary>Chooses girl 2 and her training 1 and OKs the training's popup: the supporter select.</summary>
		TrainingSupporterSelect ChooseTraining(TrainigCharacterSelect girls)
		{
			girls.OnClick_Select(2);
			girls.OnClick_Decide();
			WaitScreen<TrainingSelect>(UIAssetManager.Type.TrainingSelect).OnClick_Training(1);
			RunUntil(() => TransitionManager.Get(UIAssetManager.Type.TrainingPopup) is TrainingPopup p && !p.IsExecTransition, 30f, "the training popup");
			((TrainingPopup)TransitionManager.Get(UIAssetManager.Type.TrainingPopup)).OnClick_OK();
			return WaitScreen<TrainingSupporterSelect>(UIAssetManager.Type.TrainingSupportSelect);
		}

		[Fact]
		public void TrainingTheSelectedGirlSendsHerTrainingWithTheBestSupporter()
		{
			TrainigCharacterSelect girls = OpenTraining();
			Assert.Equal("user/status,user/getItemList,closet/getCharacterList,training/getTraining,closet/getCharacterConditionList,event/getEvent", Since());

			TrainingSupporterSelect supporters = ChooseTraining(girls);
			Mark();
			Call(supporters, "OnClick_StartTraining");
			TrainingRoot root = (TrainingRoot)TransitionManager.Get(UIAssetManager.Type.TrainingRoot);
			RunUntil(() => root.tempDatabase.trainingResult != null, 30f, "the training");
			Assert.Equal("training/execute,closet/getCharacterConditionList", Since());

			// Girl 2, training 1, supporter girl 1 (the only other girl), no items, not voluntary.
			object[] sent = m_server.requests.FindLast(r => r.action == "training/execute").parameters;
			Assert.Equal(new long[] { 2, 1, 1 }, Array.ConvertAll(sent[..3], Convert.ToInt64));
			Assert.Empty((object[])sent[3]);
			Assert.Equal(0L, Convert.ToInt64(sent[4]));
			Assert.Equal(90, Database.Instance.user.trainingPoint);
			Assert.Equal(4, root.tempDatabase.trainingResult.retGainedGirlPower);
			AssertNoErrors();
		}

		/// <summary>With the support item's costume switched off, the training's show dresses her in the training's costume at the training's level.</summary>
		[Fact]
		public void TheTrainingsShowDressesHerAtTheTrainingsLevel()
		{
			m_level = 2;
			// Girl 2's costume of training 1 (DbCostume, as PvpTest has it).
			m_db.Pack(COSTUME).Int(200002).String("Jersey").Int(1, 0, 0, 50, 0, 0, 3, 2, 0, 0).Short(0).Int(0).Ints(21, 0).Ints(20, 0).Ints(9, 0);
			TrainingSupporterSelect supporters = ChooseTraining(OpenTraining());
			Value<TrnSprtSelView>(supporters, "myView").OnClick_SupportItemCostume();
			Call(supporters, "OnClick_StartTraining");
			DyTalkManager talk = DyScene.Instance.TalkManager;
			RunUntil(() => Value<DyGroupSetting.GroupState>(talk, "m_groupState")?.CharaLoadInfo != null && !talk.IsLoadingShortEvent, 30f, "the training's show");

			DyPlayerManager.CharaLoadInfo girl = Value<DyGroupSetting.GroupState>(talk, "m_groupState").CharaLoadInfo[0];
			Assert.Equal((2, 200002, 2), (girl.charaId, girl.costumeId, girl.costumeLv));
			AssertNoErrors();
		}

		[Fact]
		public void AGirlFullOfCrystalsCannotBeTrained()
		{
			m_fullGirl = 1;
			TrainigCharacterSelect girls = OpenTraining();
			Mark();

			girls.OnClick_Select(1);
			Press(0, "the full-crystals notice");
			girls.OnClick_Decide();
			Press(0, "the full-crystals warning");

			Assert.Same(girls, TransitionRoot.crnt);
			Assert.Equal(-1, ((TrainingRoot)TransitionManager.Get(UIAssetManager.Type.TrainingRoot)).tempDatabase.trainingCharacterID);
			Assert.Equal("", Since());
			AssertNoErrors();
		}
	}
}
