/*
 * Defines the whole tutorial script as data: one ordered list of phases, each tying a
 * TutorialManager.TutorialState value to the dialog lines shown for it. Each dialog line names a
 * text key and a speaking character. It can also set flags for blocking input, tapping to advance,
 * keeping the block after the line, and placing the dialog top-left or bottom-right, plus a string
 * key for the element to highlight when the line starts. Nothing here runs logic. The list is
 * built once, when the static field is first initialized, and every reader shares that one
 * instance.
 */
using System.Collections.Generic;

/// <summary>
/// A static class whose only member is the list below. Adding a step means adding an entry to that
/// list with a TutorialState value that already exists, or the initializer will not compile.
/// </summary>
public static class TutorialPhases
{
    /// <summary>
    /// Public, static and mutable, so any change made through this field is seen by every other
    /// reader of it. Phases sit in the order written, and lines run top to bottom inside each
    /// phase. The numbers inside the text keys do not follow that order: for example,
    /// "tutorial.5_select_wood" comes after "tutorial.18_go_to_build_again". Read the order from
    /// the list, not from the keys.
    /// </summary>
    public static List<TutorialManager.TutorialPhase> phases = new List<TutorialManager.TutorialPhase>
        {
            // Welcome and gold generator explanation
            new TutorialManager.TutorialPhase
            {
                // Any field not named in an initializer keeps the default its type gives it. For a
                // bool field with no declared initializer, that default is false. So a line
                // showing only textKey and character has blocking, tapping, placement and
                // highlight all off.
                tutorialState = TutorialManager.TutorialState.Welcome,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The single welcome line sets all three of blockInteraction, tapToAdvance
                        // and keepBlockingAfterLine. Only this line and the first gold-generator
                        // line below set keepBlockingAfterLine, so the welcome and that gold line
                        // are the two that ask for the block to carry past their end.
                        textKey = "tutorial.1_welcome",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        blockInteraction = true,
                        tapToAdvance = true,
                        keepBlockingAfterLine = true, //don't unblock after this
                    }
                }
            },
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.GoldGeneratorIntroduction,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // Blocks with tap-to-advance and keeps the block, and the next line adds a
                        // highlight with no blocking flags. That second line is the first entry in
                        // the list without blockInteraction. It therefore pairs with the kept
                        // block from the two lines before it.
                        textKey = "tutorial.2_gold_intro",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        blockInteraction = true,
                        tapToAdvance = true,
                        keepBlockingAfterLine = true, //don't unblock after this
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.2_gold_intro_2",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        highlightOnStart = "tutorial.building.hud.GOLD_GENERATOR"
                    }
                }
            },
            // Introduction to builder and how to manage it
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.IntroduceBuilder,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // IntroduceBuilder and TapBuilder are two separate phases, even though
                        // each holds a single line, so each has its own state. This phase is a
                        // plain block-and-tap line. Unlike the two lines before it, it does not
                        // set keepBlockingAfterLine.
                        textKey = "tutorial.introduce_builder",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        blockInteraction = true,
                        tapToAdvance = true,
                    }
                }
            },
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.TapBuilder,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // Highlight keys are plain strings, so a misspelled key still compiles and
                        // can only show up at run time. "tutorial.building.hud.BUILDER" is used
                        // again in the UpgradeBuilder phase; a rename has to change both.
                        textKey = "tutorial.introduce_builder_2",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        highlightOnStart = "tutorial.building.hud.BUILDER"
                    }
                }
            },
            // "Time to start building"
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.GoToBuild,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The Builder character speaks from here through ReturnToMain. The phase
                        // follows the common two-line pattern: a block-and-tap line, then a line
                        // that only highlights "main.build". GoToBuildAgain later repeats the same
                        // flags and highlight.
                        textKey = "tutorial.3_go_to_build",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        blockInteraction = true,
                        tapToAdvance = true,
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.3_go_to_build_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        highlightOnStart = "main.build"
                    }
                }
            },

             // Build First Room
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.BuildFirstRoom,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // All three lines sit top-left and set only a highlight, with no
                        // tapToAdvance. The highlight narrows step by step: "build.rooms", then
                        // "build.room.defense", then "build.room.harpoon_def". BuildNest and
                        // BuildManaGenerator start from the same "build.rooms" key.
                        textKey = "tutorial.4_build_first_room",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "build.rooms"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.4_build_first_room_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "build.room.defense"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.4_build_first_room_3",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "build.room.harpoon_def"
                    }
                }
            },

            // first validation
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.FirstValidate,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // A single highlight-only line on "build.validate". The third line of
                        // BuildManaGenerator targets the same key.
                        textKey = "tutorial.7_first_validate",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        highlightOnStart = "build.validate"
                    }
                }
            },
            
            // return to main map
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.ReturnToMain,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // This line sets blockInteraction and top-left placement but not
                        // tapToAdvance. Every other line that sets blockInteraction also sets
                        // tapToAdvance. The next line highlights "validate.confirm", the same key
                        // that VerifyAgain uses.
                        textKey = "tutorial.8_return_to_main",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        blockInteraction = true,
                        displayOnTopLeft = true
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.8_return_to_main_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "validate.confirm"
                    }
                }
            },

            // wait for harpoon completion
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.CompleteHarpoon,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The first line of this three-line phase is block-and-tap. The flags are
                        // written in a different order here, which has no effect because each
                        // initializer assigns a separate field. The next two lines highlight the
                        // harpoon building on the HUD and then, top-left,
                        // "main.inspect.speedup_building". CompleteNest reuses both of those
                        // highlight steps.
                        textKey = "tutorial.complete_harpoon",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        tapToAdvance = true,
                        blockInteraction = true,
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.complete_harpoon_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        highlightOnStart = "tutorial.building.hud.HARPOON_DEF"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.complete_harpoon_3",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "main.inspect.speedup_building"
                    }
                }
            },

            // harpooning finished
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.HarpoonCompleted,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // A single top-left, block-and-tap line. It follows the same shape as
                        // NestCompleted and TrainingCompleted, which also come right after a
                        // wait-for-completion phase.
                        textKey = "tutorial.harpoon_completed",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        blockInteraction = true,
                        tapToAdvance = true,
                    }
                }
            },

            // about to be attacked
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.EnemyAttacks,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // EnemyAttacks and WatchAttack are the only phases spoken by the
                        // EnemyLeader character. Their lines are also the only ones that set
                        // displayOnBottomRight; every other placed line uses displayOnTopLeft.
                        textKey = "tutorial.9_first_attack",
                        character = TutorialDialogController.TutorialCharacter.EnemyLeader,
                        blockInteraction = true,
                        tapToAdvance = true,
                        displayOnBottomRight = true,
                    }
                }
            },

            // enemy attacks
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.WatchAttack,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // Both lines set only bottom-right placement: no block, no tap and no
                        // highlight. The second entry opens on the same line as the closing brace
                        // of the first, which is only layout; it is still a separate DialogLine in
                        // the list.
                        textKey = "tutorial.10_watch_attack",
                        character = TutorialDialogController.TutorialCharacter.EnemyLeader,
                        displayOnBottomRight = true,
                    },new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.10_watch_attack_2",
                        character = TutorialDialogController.TutorialCharacter.EnemyLeader,
                        displayOnBottomRight = true,
                    }
                }
            },

            // "Enough of that..."
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.RevengeAttack,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The Advisor speaks again from here through AttackResult. This line is
                        // block-and-tap, placed top-left, and sets no highlight.
                        textKey = "tutorial.11_revenge_attack",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        blockInteraction = true,
                        tapToAdvance = true,
                        displayOnTopLeft = true
                    }
                }
            },
            // select your ammo
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.SelectAmmo,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The key ends in an index, ".0". SelectWhelp uses "attack.troop.0" in the
                        // same form, and the training phases use "main.train.unit.0" and ".1".
                        // Changing a trailing number points the highlight at a different element
                        // of the same key family.
                        textKey = "tutorial.12_select_ammo",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true,
                        highlightOnStart = "attack.ammo.0"
                    }
                }
            },

            // fire at castle
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.FireAtCastle,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // Two top-left lines with no other flags. The trailing comma after the
                        // last assignment in the second line is allowed in a C# object initializer
                        // and changes nothing.
                        textKey = "tutorial.13_fire_at_castle",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.13_fire_at_castle_2",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true,
                    }
                }
            },
            // select your whelp
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.SelectWhelp,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // A single top-left line whose only extra field is the "attack.troop.0"
                        // highlight. Its trailing comma is also harmless.
                        textKey = "tutorial.14_select_whelp",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true,
                        highlightOnStart = "attack.troop.0",
                    }
                }
            },
            
            // Deploy your troops
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.DeployTroops,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // DeployTroops, FinishAttack and AttackResult are built the same way: one
                        // Advisor line placed top-left with no block, tap or highlight. Only their
                        // state and text key differ.
                        textKey = "tutorial.15_deploy_troops",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true,
                    }
                }
            },

             // Finish the battle
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.FinishAttack,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // Same shape as DeployTroops. Giving it its own state lets this phase be
                        // chosen separately even though its flags match the phases on either side.
                        textKey = "tutorial.16_finish_attack",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true,
                    }
                }
            },

             // Result of the battle
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.AttackResult,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The last of the three same-shape Advisor phases after the attack. The
                        // Builder character speaks again in the next phase.
                        textKey = "tutorial.17_attack_result",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true,
                    }
                }
            },

            // more builders
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.MoreBuilders,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // This is the only phase with more than one line in which every line sets
                        // both blockInteraction and tapToAdvance. Both lines are also placed
                        // top-left and highlight nothing.
                        textKey = "tutorial.more_builders",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        blockInteraction = true,
                        tapToAdvance = true,
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.more_builders_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        blockInteraction = true,
                        tapToAdvance = true,
                    }
                }
            },

            // Upgrade a builder to have two
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.UpgradeBuilder,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // This reuses the "tutorial.building.hud.BUILDER" highlight from
                        // TapBuilder, but here the line is placed top-left, which TapBuilder does
                        // not set. The second line moves the highlight to "main.inspect.upgrade".
                        textKey = "tutorial.upgrade_builder",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "tutorial.building.hud.BUILDER"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.upgrade_builder_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "main.inspect.upgrade"
                    }
                }
            },

            // go build again
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.GoToBuildAgain,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // This has the same flags and highlight as GoToBuild, with
                        // blockInteraction and tapToAdvance written in swapped order. Only the
                        // state and the text keys differ.
                        textKey = "tutorial.18_go_to_build_again",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        tapToAdvance = true,
                        blockInteraction = true,
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.18_go_to_build_again_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        highlightOnStart = "main.build"
                    }
                }
            },

            // Add walls
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.SelectWood,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The first line is block-and-tap; with no trailing comma after
                        // tapToAdvance, it is the last assignment. The second line highlights
                        // "build.material.wood". Neither line sets a placement flag.
                        textKey = "tutorial.5_select_wood",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        blockInteraction = true,
                        tapToAdvance = true
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.5_select_wood_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        highlightOnStart = "build.material.wood"
                    }
                }
            },
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.BuildFirstWalls,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // Three lines set only textKey and character, so none of them blocks,
                        // taps, highlights or sets placement. The middle line's trailing comma
                        // changes nothing.
                        textKey = "tutorial.6_build_first_walls",
                        character = TutorialDialogController.TutorialCharacter.Builder
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.6_build_first_walls_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.6_build_first_walls_3",
                        character = TutorialDialogController.TutorialCharacter.Builder
                    }
                }
            },

             // And Nest
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.BuildNest,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // Four top-left lines. The first three narrow the highlight from
                        // "build.rooms" to "build.room.army" to "build.room.army.nest". The fourth
                        // drops the highlight and closes the phase with a block-and-tap line.
                        textKey = "tutorial.19_build_nest",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "build.rooms"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.19_build_nest_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "build.room.army"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.19_build_nest_3",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "build.room.army.nest"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.19_build_nest_4",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        tapToAdvance = true,
                        blockInteraction = true
                    }
                }
            },

            // mana generator
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.BuildManaGenerator,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // Four top-left lines. The first three highlight "build.rooms", then
                        // "build.room.resource.mana_generator", then "build.validate". The fourth
                        // sets no highlight and no block or tap.
                        textKey = "tutorial.build_mana_generator",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "build.rooms"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.build_mana_generator_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "build.room.resource.mana_generator"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.build_mana_generator_3",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "build.validate"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.build_mana_generator_4",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true
                    }
                }
            },

            // Validate again
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.VerifyAgain,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // A single top-left line highlighting "validate.confirm", the same key
                        // that the second ReturnToMain line uses.
                        textKey = "tutorial.20_verify_again",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "validate.confirm"
                    }
                }
            },

            // wait for nest completion
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.CompleteNest,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The first line highlights "tutorial.building.hud.NEST" without a
                        // placement flag. The second, placed top-left, highlights
                        // "main.inspect.speedup_building". These two steps match the last two
                        // CompleteHarpoon lines, but this phase has no block-and-tap opening line.
                        textKey = "tutorial.complete_nest",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        highlightOnStart = "tutorial.building.hud.NEST"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.complete_nest_2",
                        character = TutorialDialogController.TutorialCharacter.Builder,
                        displayOnTopLeft = true,
                        highlightOnStart = "main.inspect.speedup_building"
                    }
                }
            },

            // Nest constructed
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.NestCompleted,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The speaker switches back to the Advisor, who stays through YoureDone.
                        // This is a single top-left, block-and-tap line.
                        textKey = "tutorial.nest_completed",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true,
                        blockInteraction = true,
                        tapToAdvance = true,
                    }
                }
            },

            // Go to training
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.GoToTrain,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The "tutorial.building.hud.NEST" highlight appears for the second time
                        // here; CompleteTraining uses it a third time. The second line, placed
                        // top-left, highlights "main.inspect.train".
                        textKey = "tutorial.21_go_to_train",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        highlightOnStart = "tutorial.building.hud.NEST"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.21_go_to_train_2",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true,
                        highlightOnStart = "main.inspect.train"
                    }
                }
            },
            // Train whelps
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.TrainWhelps,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // A single line with no placement flag, highlighting "main.train.unit.0".
                        // TrainStones differs only in state, text key and the ".1" index.
                        textKey = "tutorial.22_train_whelps",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        highlightOnStart = "main.train.unit.0"
                    }
                }
            },
            // Train stones
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.TrainStones,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // Same shape as TrainWhelps. The highlight index ".1" is the only
                        // difference in flags between the two phases.
                        textKey = "tutorial.train_stones",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        highlightOnStart = "main.train.unit.1"
                    }
                }
            },
            // wait for training completion
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.CompleteTraining,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The first line highlights "tutorial.building.hud.NEST". The second names
                        // its fields in a different order, with character last, but it sets the
                        // same kinds of values as the other lines. It highlights
                        // "main.inspect.speedup_training", which is a different key from the
                        // "main.inspect.speedup_building" used by the construction waits.
                        textKey = "tutorial.complete_training",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        highlightOnStart = "tutorial.building.hud.NEST"
                    },
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        textKey = "tutorial.complete_training_2",
                        highlightOnStart = "main.inspect.speedup_training",
                        displayOnTopLeft = true,
                        character = TutorialDialogController.TutorialCharacter.Advisor
                    }
                }
            },

            // Training complete!
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.TrainingCompleted,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // A single top-left, block-and-tap line, following the same completion
                        // shape as HarpoonCompleted and NestCompleted.
                        textKey = "tutorial.training_completed",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true,
                        blockInteraction = true,
                        tapToAdvance = true
                    }
                }
            },
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.SelectUsername,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // A single top-left line with no block, tap or highlight. It has no
                        // comment of its own, unlike most phases in the list.
                        textKey = "tutorial.24_select_username",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        displayOnTopLeft = true
                    }
                }
            },
            // Youre done!
            new TutorialManager.TutorialPhase
            {
                tutorialState = TutorialManager.TutorialState.YoureDone,
                lines = new List<TutorialManager.TutorialPhase.DialogLine>
                {
                    new TutorialManager.TutorialPhase.DialogLine
                    {
                        // The last entry in the list. Like the welcome line, it is block-and-tap
                        // with no placement flag. The closing brace and semicolon after it end the
                        // list initializer.
                        textKey = "tutorial.23_youre_done",
                        character = TutorialDialogController.TutorialCharacter.Advisor,
                        blockInteraction = true,
                        tapToAdvance = true
                    }
                }
            }
        };
}
