using static Alpha.Player;
using UnityEngine;

public static class GameConst
{
    public const string VERSION = "1.0";
    public const int GUI_BOTTOM_BANNER_OFFSET = 50;//Смещение при показе рекламного банера
    public const int GUI_BOTTOM_STD = 120;//Расстояние до низа экрана стандартное
    public const int GUI_TOP = 66;//Расстояние до верха экрана стандартное
    public const float GUI_DEPTH = -3;//Расстояние от камеры до интерфейсов
    public const int REPUTATION_WARNING_LEVEL = 3;//Уровень репутации нижний порог, при котором игроку начинают выдаваться предупреждения
    public const int REPUTATION_SAFE_ZONE = 4;//Уровень репутации высокий порог, при котором предупреждения перестают выдаваться
    public const int REPUTATION_MAX_LEVEL = 10;//Максимальный уровень репутации, когда нельзя арестовать короля
    public const int GOLD_CROSS_BONUS = 20000;//Бонус золота говорит сколько монет дается при пересечении 0
    public const int JAIL_SPENDINGS = 30000;//Бонус заключенного, который сидит в тюрме
    public const int STARTING_REPUTATION = 7;               //Стартовая репутация
    public const int JAIL_BY = 3;
    public const int JAILED_REPUTATION = 5;
    public const int STARTING_CONSUL = 5;                   //Стартовое кол-во советников
    public static int STARTING_MONEY => RealPlayer.IsNoAdsPurchased ? 2000000 : 1500000;       //Стартовое кол-во монет
    public const int STARTING_COINS = 100;

    public const int DEFAULT_FEE = -100000;//Кол-во Gold при аресте короля (если не сработало ни одно событие)
    public const int DISORDER_TURNS = 3;           //Кол-во ходов, которое дается для искоренения беспорядка (заговора)
    public const int TURNS_TO_POPULAR_PASSION = 14; //Кол-во ходов, за которое срабатывает заговор Популярная страсть
    public const int POPULAR_PASSION_ROLLBACK = 9; //Сдвиг ходов назад, при котором вышеуказанный заговор сработает

    public const int WAR_NORMAL_REPUTATION = 5; //Сколько нормальной репутации понизит срабатывание войны
    public const int WAR_BAD_REPUTATION = 3;//Сколько плохой репутации (Расстрел) понизит срабатывание войны
    public const int EVENTS_SAFE_ZONE = 10;             //Зона, в которой не заспавнятся события


    //Социалка
    public const int VUNGLE_BONUS = 100000;    //Бонус за просмотр рекламы.
    public const int VUNGLE_TURNS_DELAY = 2;
    public const int NPC_BONUS = 3;


    public static int OVERFLOW_WARNING_ZONE => REPUTATION_MAX_TWICE - 3;
    private static int _reputationMaxTwice = int.MaxValue;

    public const int BRIBE_COST = 300000;

    public static int REPUTATION_MAX_TWICE
    {
        get
        {
            if (_reputationMaxTwice == int.MaxValue)
            {
                _reputationMaxTwice = 20;
            }
            return _reputationMaxTwice;
        }
    }

    public static int GUI_BOTTOM => RealPlayer.IsNoAdsPurchased ? GUI_BOTTOM_STD : GUI_BOTTOM_STD + GUI_BOTTOM_BANNER_OFFSET;//Расстояние до низа экрана динамическое. Зависит от баннеров

    public const int STARS_FOR_MONEY = 50;                  //Звезды за деньги
    public const int MONEY_FOR_STARS = 1000000;             //Деньги за звезды

    public const int STARS_FOR_CONSUL = 100;                //Звезды за советника
    public const int CONSULS_IN_PACK = 10;                  //Сколько советников дается за один пак

    public const int STARS_FOR_SECURITY = 50;               //Звезды за медаль
    public const int MIN_CLICK_VALUE = 1500;
    public const int MAX_CLICK_VALUE = 2000;

    public const int STARS_IN_GIFT_MIN = 2; //От 2 звезд в подарке
    public const int STARS_IN_GIFT_MAX = 3; //до 3

    public const int IAP_TIER1 = 100;
    public const int IAP_TIER1_BONUS = 0;
    public const int IAP_TIER2 = 250;
    public const int IAP_TIER2_BONUS = 50;
    public const int IAP_TIER3 = 700;
    public const int IAP_TIER3_BONUS = 200;
    public const int IAP_TIER4 = 3500;
    public const int IAP_TIER4_BONUS = 1000;
    public const int IAP_TIER5 = 8000;
    public const int IAP_TIER5_BONUS = 3000;
    public const int IAP_REMOVE_ADS_BONUS = 50;
  
    public const float COINS_BUNDLE_SALE_TIME = 172800f; //48 hours
}
